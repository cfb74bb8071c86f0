/*
 * Builds a name-to-sprite lookup from the serialized sprite array the first time Get is called, so
 * later lookups skip the array scan. Null entries are logged and skipped, and a later sprite with
 * the same name replaces an earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorsaVel
{
    public class DorsaVelAtlas : MonoBehaviour
    {
        public Sprite[] mSprites;

        [System.NonSerialized]
        Dictionary<string, Sprite> mCache = null;
        void initCache()
        {
            mCache = new Dictionary<string, Sprite>(mSprites.Length);
            foreach (var item in mSprites)
            {
                if(item == null)
                {
                    Debug.LogError("atlas have empty sprite,  atlas == " + gameObject.name);
                    continue;
                }
                mCache[item.name] = item;
            }
        }
        public Sprite Get(string name)
        {
            Sprite ret = null;
            // The lookup is built lazily; after Clear it is an empty dictionary rather than null,
            // so Get stops rebuilding from the cleared array.
            if (mCache == null)
            {
                initCache();
            }
            // A name that is not found leaves ret null, which is logged and returned.
            mCache.TryGetValue(name, out ret);
            if (ret == null)
            {
                Debug.LogError("get sprite can not find atlas == " + gameObject.name + " iconName == " + name);
            }
            return ret;
        }
        public void Clear()
        {
            mSprites = null;
            if (mCache != null) mCache.Clear();
            else mCache = new Dictionary<string, Sprite>();

        }
    }
}
