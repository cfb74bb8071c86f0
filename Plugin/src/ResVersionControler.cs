using System.Collections.Generic;
using System.IO;
namespace Plugin {
    /// <summary>
    /// One res.timesnap entry: a file that a patch changed, and the asset version that changed it.
    /// </summary>
    public class ResFileTimesnap {
        public string path;
        public int version;
    }

    /// <summary>
    /// Reads res.timesnap: a count, then each entry's path and version, as BinaryWriter writes
    /// them.
    /// </summary>
    public class ResVersionControler {
        private List<ResFileTimesnap> m_Snaps = new List<ResFileTimesnap>();

        public void loadFromBytes (byte[] bytes) {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes))) {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i) {
                    ResFileTimesnap snap = new ResFileTimesnap();
                    snap.path = reader.ReadString();
                    snap.version = reader.ReadInt32();
                    m_Snaps.Add(snap);
                }
            }
        }

        /// <summary>
        /// Keeps each path's newest entry.
        /// </summary>
        public ResVersionControlCollection makeCollection () {
            ResVersionControlCollection collection = new ResVersionControlCollection();
            foreach (ResFileTimesnap snap in m_Snaps) {
                ResFileTimesnap kept;
                if (!collection.m_Snaps.TryGetValue(snap.path, out kept) || kept.version < snap.version)
                    collection.m_Snaps[snap.path] = snap;
            }
            return collection;
        }
    }

    public class ResVersionControlCollection {
        internal Dictionary<string, ResFileTimesnap> m_Snaps = new Dictionary<string, ResFileTimesnap>();

        /// <summary>
        /// True when path has an entry newer than version, e.g. an entry at 3 counts against 2
        /// but not against 3.
        /// </summary>
        public bool TryGetValue (string path, int version, out ResFileTimesnap snap) {
            return m_Snaps.TryGetValue(path, out snap) && snap.version > version;
        }
    }
}
