/*
 * Drives the loading screen: a progress slider with percent text, rotating tip lines and a modal
 * alert with sure and cancel buttons, all worded from a JSON text asset. Callers push progress
 * through RefreshProgress into three pending stores, one per stage. Each Update eases the slider
 * toward the newest checker or loading target, or steps one queued download value, and it acts on
 * only one stage per frame in that order. Once isDone is set and all stores are empty, it asks
 * LoadingUI to hide it. Alerts return an AlertWaiting handle that the buttons mark with the press,
 * and Init runs once, from Start or from whichever public entry comes first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using LitJson;
namespace Plugin {
    public class LoadingAlertUI : MonoBehaviour {
        /*-------------背景相关--------------------*/
        [SerializeField] private Image mBg;
        [SerializeField] private Image mLogo;

        /*--------------进度条相关------------------*/
        [SerializeField] private TextAsset m_JsonAsset;
        [SerializeField] private GameObject m_SliderRoot;
        [SerializeField] private Slider m_Slider;
        [SerializeField] private Text m_Notice;
        [SerializeField] private Text m_Pro;
        [SerializeField] private Text m_Tips;
        [SerializeField] private GameObject m_ProNum;

        /*--------------消息框相关------------------*/
        [SerializeField] private GameObject m_AlertRoot;
        [SerializeField] private Text m_AlertContent;
        [SerializeField] private Button m_SureBtn;
        [SerializeField] private Text m_SureText;
        [SerializeField] private Button m_CancelBtn;
        [SerializeField] private Text m_CancelText;
        /// <summary>
        /// Handle for the alert on screen; each Show call flushes and replaces it, and HideAlert
        /// clears it.
        /// </summary>
        private AlertWaiting m_AlertWaiting;

        private JsonData m_Json;
        private string[] m_NoticeTexts;
        private string[] m_LoadingTexts;
        private string[] m_CheckerTexts;

        private float m_TipsSpaceTime = 5f;//提示时间间隔，避免提示信息闪跳
        /// <summary>
        /// Starting at 0 lets the first UpdateNotice pick a tip at once; after that a new random
        /// tip shows every m_TipsSpaceTime seconds.
        /// </summary>
        private float m_NextNoticeUpdateTime = 0f;

        private float m_LoadingSpaceTime = 3f;//提示时间间隔
        private float m_NextLoadingTextUpdateTime = 0f;

        private float m_CheckerSpaceTime = 2f;//提示时间间隔
        private float m_NextCheckerTextUpdateTime = 0f;
        /// <summary>
        /// Position in m_CheckerTexts; it only moves forward, so once it passes the end the last
        /// checker line stays on screen.
        /// </summary>
        private int m_CheckerUpdateIndex = 0;

        private System.Random m_Random = new System.Random();
        /// <summary>
        /// Checker and loading targets are fractions from 0 to 1; only the last one added is used,
        /// and the list is cleared when the slider reaches it.
        /// </summary>
        private List<float> checkList = new List<float>();
        /// <summary>
        /// Download values are shown one per frame in arrival order, each exactly, with no easing.
        /// </summary>
        private Queue<ProgressData> downloadQueue = new Queue<ProgressData>();
        private List<float> loadingList = new List<float>();

        /// <summary>
        /// Set through LoadingUI.SetDone; UpdateProgress resets it after asking for the hide, so
        /// the hide is requested once.
        /// </summary>
        public bool isDone = false;
        public bool isIOSCommit = true;

        private bool isLoading = false;
        /// <summary>
        /// Stage whose tip set feeds m_Tips; UpdateLoadingText and UpdateCheckerText do nothing
        /// unless it matches their own stage.
        /// </summary>
        private LoadingUI.ProgressType m_LastProType = LoadingUI.ProgressType.None;
        public bool SliderActivity {
            get {
                return m_SliderRoot.activeSelf;
            }

            set {
                m_SliderRoot.SetActive(value);
            }
        }

        private bool m_IsInit = false;
        /// <summary>
        /// Guarded by m_IsInit so the listeners are added once. It hides the alert root, so every
        /// public method calls it before touching the alert; otherwise a first Init that came later
        /// would hide an alert already shown.
        /// </summary>
        void Init () {
            if (!m_IsInit) {
                m_IsInit = true;
                m_SureBtn.onClick.AddListener(() => {
                    m_AlertRoot.SetActive(false);
                    if (m_AlertWaiting != null)
                        m_AlertWaiting.OnSure();
                });

                m_CancelBtn.onClick.AddListener(() => {
                    m_AlertRoot.SetActive(false);
                    if (m_AlertWaiting != null)
                        m_AlertWaiting.OnCancel();
                });

                m_AlertRoot.SetActive(false);
                // Each tip array is read only when its key exists and holds items; otherwise its
                // field stays null and the matching update method skips it.
                m_Json = JsonMapper.ToObject(m_JsonAsset.text);

                if (m_Json.Contains("Tips")) {
                    JsonData data = m_Json["Tips"];
                    int iTipCount = data.Count;
                    if (iTipCount > 0) {
                        m_NoticeTexts = new string[iTipCount];
                        for (int i = 0; i < iTipCount; ++i) {
                            m_NoticeTexts[i] = data[i].ToString();
                        }
                    }
                }
                if (m_Json.Contains("loading_loading")) {
                    JsonData data = m_Json["loading_loading"];
                    int iTipCount = data.Count;
                    if (iTipCount > 0) {
                        m_LoadingTexts = new string[iTipCount];
                        for (int i = 0; i < iTipCount; ++i) {
                            m_LoadingTexts[i] = data[i].ToString();
                        }
                    }
                }
                if (m_Json.Contains("loading_checker")) {
                    JsonData data = m_Json["loading_checker"];
                    int iTipCount = data.Count;
                    if (iTipCount > 0) {
                        m_CheckerTexts = new string[iTipCount];
                        for (int i = 0; i < iTipCount; ++i) {
                            m_CheckerTexts[i] = data[i].ToString();
                        }
                    }
                }
                if (m_Json.Contains("TipsSpaceTime"))
                    m_TipsSpaceTime = m_Json["TipsSpaceTime"].ToFloat();
                if (m_Json.Contains("LoadingSpaceTime"))
                    m_LoadingSpaceTime = m_Json["LoadingSpaceTime"].ToFloat();
                if (m_Json.Contains("CheckerSpaceTime"))
                    m_CheckerSpaceTime = m_Json["CheckerSpaceTime"].ToFloat();
                UpdateNotice(Time.time);
                isIOSCommit = true;
                // With m_LastProType still None, this switches to Checker and shows the first
                // checker line immediately.
                SetTextData(LoadingUI.ProgressType.Checker);

            }

        }
        void Start () {
            Init();
        }
        public Sprite LoadingTexture {
            set {
                mBg.sprite = value;
            }
        }
        public Sprite LogoTexture {
            set {
                mLogo.sprite = value;
            }
        }

        /// <summary>
        /// A missing key is logged and the key itself is returned, so an absent entry shows up as
        /// its key text rather than as a blank.
        /// </summary>
        private string GetText (string key) {
            if (m_Json.Contains(key)) {
                return m_Json[key].ToString();
            } else {
                Debug.LogError("GetText error!! " + key);
                return key;
            }
        }

        private void UpdateNotice (float now) {
            if (m_NoticeTexts != null) {
                if (m_NextNoticeUpdateTime <= now) {
                    m_NextNoticeUpdateTime = now + m_TipsSpaceTime;
                    int index = m_Random.Next(0, m_NoticeTexts.Length);
                    m_Notice.text = m_NoticeTexts[index];
                }
            }

        }
        private void UpdateLoadingText (float now) {
            if (m_LastProType == LoadingUI.ProgressType.Loading) {
                if (m_LoadingTexts != null) {
                    if (m_Tips != null && m_NextLoadingTextUpdateTime <= now) {
                        m_NextLoadingTextUpdateTime = now + m_LoadingSpaceTime;
                        int index = m_Random.Next(0, m_LoadingTexts.Length);
                        m_Tips.text = m_LoadingTexts[index];
                    }
                }
            }
        }
        private void UpdateCheckerText (float now) {
            if (m_LastProType == LoadingUI.ProgressType.Checker) {
                if (m_Tips != null) {
                    // Walks the checker lines in order, one every m_CheckerSpaceTime seconds,
                    // unlike the random picks for notices and loading lines.
                    if (m_CheckerTexts != null && m_CheckerTexts.Length > m_CheckerUpdateIndex) {
                        if (m_NextCheckerTextUpdateTime <= now) {
                            m_NextCheckerTextUpdateTime = now + m_CheckerSpaceTime;
                            m_Tips.text = m_CheckerTexts[m_CheckerUpdateIndex];
                            m_CheckerUpdateIndex++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Progress is applied before the done check, so the hide waits until the last targets are
        /// reached and every store is empty.
        /// </summary>
        private void UpdateProgress (float now) {
            OnUpdateProgress(now);
            if (isDone && 
                checkList.Count == 0 && 
                downloadQueue.Count == 0 && 
                loadingList.Count == 0) {
                // LoadingUI.Hide destroys this object after 0.4 + 0.1 = 0.5 seconds.
                LoadingUI.Hide(0.4f, 0.1f);
                isDone = false;
                return;
            }
        }

        /// <summary>
        /// Acts on at most one stage per frame: checker first, then one download item, then
        /// loading; isUpdateStatue turns false after the first stage that acts. m_Slider holds a
        /// percent, so it is divided by 100 to compare with the 0 to 1 targets.
        /// </summary>
        private void OnUpdateProgress (float nowTime) {
            float currentProPad = m_Slider.value / 100f;
            bool isUpdateStatue = true;
            if (checkList != null && isUpdateStatue && checkList.Count > 0) {
                float value = checkList[checkList.Count - 1];
                float durTime;
                if (IsWaitingUpdate()) {
                    // nowTime comes from Time.time in the same frame through Update, so Time.time
                    // - nowTime is 0 and the clamps give their lower bound: a step of 0.1 per
                    // frame here, while two or more stages are pending.
                    durTime = currentProPad + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.15f), 0.1f);
                    SetProgressData(durTime);
                    if (durTime >= value)
                        checkList.Clear();
                } else {
                    // A slider at or past the target is set to the target exactly; a slider at 70
                    // with a target of 0.5 drops to 50%.
                    if (currentProPad >= value) {
                        checkList.Clear();
                        SetProgressData(value);
                    } else {
                        // Single-stage step of 0.05 per frame. Example: slider at 40 with a target
                        // of 0.6 gives 0.4 + 0.05 = 0.45, which shows 45%.
                        durTime = currentProPad + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.1f), 0.05f);
                        SetProgressData(durTime);
                    }
                }
                isUpdateStatue = false;
            }
            if (isUpdateStatue && downloadQueue.Count > 0) {
                // Each Update dequeues one value, so a burst of download updates plays back over
                // several frames.
                var data = downloadQueue.Dequeue();
                SetProgressData(data.progress);
                isUpdateStatue = false;
                if (downloadQueue.Count <= 0 && currentProPad >= 1)
                    SetTextData(LoadingUI.ProgressType.Loading);
                else
                    SetTextData(LoadingUI.ProgressType.Loading);
            }
            if (isUpdateStatue && loadingList.Count > 0) {
                if (!isLoading) {
                    SetTextData(LoadingUI.ProgressType.Loading);
                    isLoading = false;
                }
                // Same easing as the checker branch, except that the single-stage step here is
                // also 0.1 per frame.
                float value = loadingList[loadingList.Count - 1];
                float durTime;
                if (IsWaitingUpdate()) {
                    durTime = currentProPad + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.15f), 0.1f);
                    SetProgressData(durTime);
                    if (durTime >= value)
                        loadingList.Clear();
                } else {
                    if (currentProPad >= value) {
                        loadingList.Clear();
                        SetProgressData(value);
                    } else {
                        durTime = currentProPad + Mathf.Max(Mathf.Min(Time.time - nowTime, 0.15f), 0.1f);
                        SetProgressData(durTime);
                    }
                }
                isUpdateStatue = false;
            }

        }
        /// <summary>
        /// Turns a 0 to 1 fraction into a whole percent capped at 100 and writes it to both the
        /// slider and the text: 0.456 becomes 46 and shows 46%, and easing steps that overshoot 1
        /// stop at 100.
        /// </summary>
        private void SetProgressData (float value) {
            if (m_Slider != null) {
                double num = Math.Min(Math.Round(value * 100f), 100d);
                m_Slider.value = (float)num;
                m_Pro.text = string.Format("{0}%", num);
            }
        }
        /// <summary>
        /// Folds DownLoad into Loading and acts only on a change of stage, where it shows that
        /// stage's next line at once; later lines come from the timed updates in Update.
        /// </summary>
        private void SetTextData (LoadingUI.ProgressType curType, int loadedNum = 0, int needNum = 0) {
            if (m_Tips == null) 
                return;
            if (curType == LoadingUI.ProgressType.DownLoad) {
                curType = LoadingUI.ProgressType.Loading;
            }

            if (m_LastProType != curType) {
                m_LastProType = curType;
                switch (curType) {
                    case LoadingUI.ProgressType.Checker:
                        UpdateCheckerText(Time.time);
                        break;
                    case LoadingUI.ProgressType.Loading:
                        UpdateLoadingText(Time.time);
                        break;

                }
            }

        }

        /// <summary>
        /// Sets the tip line directly; a timed update for the current stage may replace it later.
        /// </summary>
        public void SetTextData (string text) {
            if (m_Tips == null || text == null) 
                return;
            m_Tips.text = text;
        }

        /// <summary>
        /// Routes a clamped value to the store for its stage; Version and None match no case and
        /// are dropped.
        /// </summary>
        private void SetQueueData (LoadingUI.ProgressType type, float progressNum, int curNum = 0, int maxNum = 0) {
            switch (type) {
                case LoadingUI.ProgressType.Checker:
                    checkList.Add(progressNum);
                    break;
                case LoadingUI.ProgressType.DownLoad:
                    ProgressData datta = new ProgressData();
                    datta.progress = progressNum;
                    datta.loadedNum = curNum;
                    datta.needNum = maxNum;
                    downloadQueue.Enqueue(datta);
                    break;
                case LoadingUI.ProgressType.Loading:
                    loadingList.Add(progressNum);
                    break;
            }
        }
        /// <summary>
        /// True when two or more stages have pending values, which makes the easing take the larger
        /// step so the slider catches up faster.
        /// </summary>
        private bool IsWaitingUpdate () {
            int typeNum = 0;
            if (checkList.Count > 0)
                typeNum++;
            if (downloadQueue.Count > 0)
                typeNum++;
            if (loadingList.Count > 0)
                typeNum++;
            return typeNum > 1;
        }
        /// <summary>
        /// UpdateProgress may request the hide, but the object is destroyed only after a delay, so
        /// the tip updates that follow still run this frame.
        /// </summary>
        void Update () {
            float now = UnityEngine.Time.time;
            UpdateNotice(now);
            UpdateProgress(now);
            UpdateLoadingText(now);
            UpdateCheckerText(now);
        }
        /// <summary>
        /// Every text, both button labels included, is a JSON key looked up through GetText. A null
        /// or empty cancelKey hides the cancel button and leaves only sure. Flushing the previous
        /// handle marks it done with PressType.None, so whoever polls it stops waiting.
        /// </summary>
        public AlertWaiting ShowAlert (string contentKey, string sureBtnKey, string cancelKey = null) {
            Init();
            if (m_AlertWaiting != null)
                m_AlertWaiting.Flush();
            m_AlertWaiting = new AlertWaiting();
            m_AlertRoot.SetActive(true);

            if (string.IsNullOrEmpty(cancelKey)) {
                m_CancelBtn.gameObject.SetActive(false);
            } else {
                m_CancelBtn.gameObject.SetActive(true);
                m_CancelText.text = GetText(cancelKey);
            }
            string content = GetText(contentKey);
            m_AlertContent.text = content;
            m_SureText.text = GetText(sureBtnKey);
            Debug.LogError("ShowAlert: " + content);
            return m_AlertWaiting;
        }
        /// <summary>
        /// Works like ShowAlert, but content is shown as given without a lookup; only the button
        /// labels are keys.
        /// </summary>
        public AlertWaiting ShowError (string content, string sureBtnKey, string cancelKey = null) {
            Init();
            if (m_AlertWaiting != null)
                m_AlertWaiting.Flush();
            m_AlertWaiting = new AlertWaiting();
            m_AlertRoot.SetActive(true);

            if (string.IsNullOrEmpty(cancelKey)) {
                m_CancelBtn.gameObject.SetActive(false);
            } else {
                m_CancelBtn.gameObject.SetActive(true);
                m_CancelText.text = GetText(cancelKey);
            }
            m_AlertContent.text = content;
            m_SureText.text = GetText(sureBtnKey);
            Debug.LogError("ShowError: " + content);
            return m_AlertWaiting;
        }
        /// <summary>
        /// The looked-up content is used as a format string with sizeStr as {0}; a text holding
        /// other placeholders such as {1} makes string.Format throw.
        /// </summary>
        public AlertWaiting ShowDownLoadSize (string contentKey, string sizeStr, string sureBtnKey, string cancelKey = null) {
            Init();
            if (m_AlertWaiting != null)
                m_AlertWaiting.Flush();
            m_AlertWaiting = new AlertWaiting();
            m_AlertRoot.SetActive(true);

            if (string.IsNullOrEmpty(cancelKey)) {
                m_CancelBtn.gameObject.SetActive(false);
            } else {
                m_CancelBtn.gameObject.SetActive(true);
                m_CancelText.text = GetText(cancelKey);
            }
            string text = string.Format(GetText(contentKey), sizeStr);
            m_AlertContent.text = text;
            m_SureText.text = GetText(sureBtnKey);
            Debug.Log("ShowDownLoadSize: " + text);
            return m_AlertWaiting;
        }

        /// <summary>
        /// The flushed handle reports done with PressType.None, so a caller can tell a dismissal
        /// from a button press.
        /// </summary>
        public void HideAlert () {
            Init();
            if (m_AlertWaiting != null) {
                m_AlertWaiting.Flush();
                m_AlertWaiting = null;
            }
            m_AlertRoot.SetActive(false);
        }
        /// <summary>
        /// Values are clamped to 0 to 1 before queueing; loadedNum and needNum reach ProgressData
        /// only for DownLoad.
        /// </summary>
        public void RefreshProgress (LoadingUI.ProgressType type, float progress,
                                     long curPro = 0, long maxPro = 0,
                                     int loadedNum = 0, int needNum = 0) {
            Init();
            progress = Mathf.Clamp01(progress);
            SetQueueData(type, progress, loadedNum, needNum);
        }
        /// <summary>
        /// Returns the slider value as a percent from 0 to 100, not as a fraction.
        /// </summary>
        public float GetCurProgressNum () {
            return m_Slider.value;
        }

        /// <summary>
        /// Handle returned by the Show methods; the caller polls IsDone and then reads pressType to
        /// learn which button ended the alert.
        /// </summary>
        public class AlertWaiting {
            private bool m_IsDone = false;
            private PressType m_PressType = PressType.None;
            public enum PressType {
                None,
                Sure,
                Cancel
            }
            public PressType pressType {
                get {
                    return m_PressType;
                }
            }

            public bool IsDone {
                get {
                    return m_IsDone;
                }
            }

            internal void OnSure () {
                m_IsDone = true;
                m_PressType = PressType.Sure;
            }
            internal void OnCancel () {
                m_IsDone = true;
                m_PressType = PressType.Cancel;
            }
            internal void Flush () {

                // Only an unfinished handle is touched, so Flush never overwrites a Sure or Cancel
                // already recorded.
                if (!m_IsDone) {
                    m_IsDone = true;
                    m_PressType = PressType.None;
                }
            }
        }

        /// <summary>
        /// 从原有的AlertUI赋值给新的AlertUI
        /// </summary>
        /// <param name="newAlert"></param>
        public void CopyToNewAlertUI (LoadingAlertUI newAlert) {
            // Both are set up first, so the new UI's own Init can't hide the alert copied to it.
            Init();
            newAlert.Init();
            if (m_AlertRoot.activeSelf) {
                newAlert.m_AlertRoot.SetActive(true);
                newAlert.m_AlertContent.text = m_AlertContent.text;
                newAlert.m_SureText.text = m_SureText.text;
                //取消按钮是否能点击
                if (m_CancelBtn.gameObject.activeSelf) {
                    newAlert.m_CancelText.text = m_CancelText.text;
                } else {
                    newAlert.m_CancelBtn.gameObject.SetActive(false);
                }
                // Passing on the same handle means a press on the new UI reaches the caller that
                // is still polling the handle from the old one.
                newAlert.m_AlertWaiting = m_AlertWaiting;
            }
            // Only what is on screen carries over; values still pending in the three stores stay
            // with the old instance.
            newAlert.m_Slider.value = m_Slider.value;
            newAlert.m_Pro.text = m_Pro.text;
            newAlert.m_Notice.text = m_Notice.text;
            newAlert.m_Tips.text = m_Tips.text;
        }

        /// <summary>
        /// One queued download update: progress is from 0 to 1, and the counts are stored as given.
        /// </summary>
        public class ProgressData {
            public float progress = 0.0f;
            public int loadedNum = 0;
            public int needNum = 0;
        }
    }
}
