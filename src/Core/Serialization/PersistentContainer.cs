/*
 * Stores a tree of named string values with child containers, and turns it into a line-based text
 * format kept in isolated storage. Typed getters and setters convert through ToString and
 * TryParse. Plain getters give the type's default when a key is missing or its text fails to
 * parse, and the Def variants give the supplied default when the key is missing. SaveToStream and
 * LoadFromStream walk the tree in the same order: child count, the children, value count, then key
 * and value line pairs. SaveToFile and LoadFromFile wrap them with a memory buffer and an isolated
 * storage file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;

namespace VALLALIN.Core.Serialization
{
    public class PersistentContainer
    {
        private List<PersistentContainer> items = new List<PersistentContainer>();
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string name]
        {
            get
            {
                string result;
                // A missing key leaves result null, so the indexer returns null rather than
                // throwing.
                values.TryGetValue(name, out result);
                return result;
            }

            set
            {
                // Setting an existing key replaces its value.
                values[name] = value;
            }
        }

        public string AsString(string name)
        {
            return this[name];
        }

        public void AsString(string name, string value)
        {
            this[name] = value;
        }

        public string AsStringDef(string name, string def)
        {
            string val;
            if (values.TryGetValue(name, out val))
            {
                return val;
            }
            else
            {
                return def;
            }
        }

        public int AsInteger(string name)
        {
            int value;
            int.TryParse(this[name], out value);
            return value;
        }

        public int AsIntegerDef(string name, int def)
        {
            // A missing key parses the default's own text; a present key whose text does not parse
            // yields 0, not def.
            string val = AsStringDef(name, def.ToString());
            int value = 0;
            int.TryParse(val, out value);
            return value;
        }

        public void AsInteger(string name, int value)
        {
            this[name] = value.ToString();
        }

        public float AsFloat(string name)
        {
            float value;
            float.TryParse(this[name], out value);
            return value;
        }

        public float AsFloatDef(string name, float def)
        {
            string val = AsStringDef(name, def.ToString());
            float value = 0;
            float.TryParse(val, out value);
            return value;
        }

        public void AsFloat(string name, float value)
        {
            this[name] = value.ToString();
        }

        public TimeSpan AsTimeSpan(string name)
        {
            TimeSpan result;
            TimeSpan.TryParse(AsString(name), out result);
            return result;
        }

        public TimeSpan AsTimeSpanDef(string name, TimeSpan def)
        {
            // An empty stored value counts as missing and returns def, but text that fails to
            // parse returns TimeSpan.Zero.
            string val = AsStringDef(name, "");
            if (val != "")
            {
                TimeSpan result;
                if (TimeSpan.TryParse(val, out result))
                {
                    return result;
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }
            else
            {
                return def;
            }
        }

        public void AsTimeSpan(string name, TimeSpan value)
        {
            this[name] = value.ToString();
        }

        public bool AsBoolean(string name)
        {
            bool value;
            bool.TryParse(this[name], out value);
            return value;
        }

        public bool AsBooleanDef(string name, bool def)
        {
            // As with integers, a present but unparsable value gives false rather than def.
            string val = AsStringDef(name, def.ToString());
            bool value = false;
            bool.TryParse(val, out value);
            return value;
        }

        public void AsBoolean(string name, bool value)
        {
            this[name] = value.ToString();
        }

        public DateTime AsDateTime(string name)
        {
            DateTime value;
            // Text that fails to parse leaves DateTime.MinValue.
            DateTime.TryParse(this[name], out value);
            return value;
        }

        public DateTime AsDateTimeDef(string name, DateTime def)
        {
            // def goes through ToString and back through TryParse, so only what its default text
            // format holds comes back. A present but unparsable value gives DateTime.MinValue.
            string val = AsStringDef(name, def.ToString());
            DateTime result;
            DateTime.TryParse(val, out result);
            return result;
        }

        public void AsDateTime(string name, DateTime value)
        {
            this[name] = value.ToString();
        }

        public PersistentContainer AddContainer()
        {
            PersistentContainer newItem = new PersistentContainer();
            items.Add(newItem);
            return newItem;
        }

        public PersistentContainer Items(int index)
        {
            return items[index];
        }

        public int ItemCount
        {
            get
            {
                return items.Count;
            }
        }

        public void Clear()
        {
            items.Clear();
            values.Clear();
        }

        public void SaveToStream(StreamWriter stream)
        {
            stream.WriteLine(items.Count);
            for (int index = 0; index < items.Count; index++)
            {
                items[index].SaveToStream(stream);
            }
            stream.WriteLine(values.Count);
            foreach (KeyValuePair<string, string> pair in values)
            {
                stream.WriteLine(pair.Key);
                stream.WriteLine(pair.Value);
            }
        }

        public void LoadFromStream(StreamReader stream)
        {
            Clear();
            int count = 0;
            // A missing or non-numeric line makes TryParse set count to 0, so reading past the end
            // yields no children and no values.
            int.TryParse(stream.ReadLine(), out count);
            for (int index = 0; index < count; index++)
            {
                PersistentContainer child = this.AddContainer();
                child.LoadFromStream(stream);
            }
            int.TryParse(stream.ReadLine(), out count);
            for (int index = 0; index < count; index++)
            {
                string key = stream.ReadLine();
                string val = stream.ReadLine();
                // Add throws on a duplicate key, which ends the load with the container partly
                // filled.
                values.Add(key, val);
            }
        }

        public void SaveToFile(string fileName)
        {
            byte[] buffer;
            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    SaveToStream(sw);
                    sw.Flush();
                    // The writer leaves the position at the end, so it is rewound before the bytes
                    // are copied out.
                    stream.Position = 0;

                    buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, (int)stream.Length);
                }
            }

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The whole text is built in memory first, so the store file is opened only to
                // write the finished buffer.
                using (IsolatedStorageFileStream file = store.CreateFile(fileName))
                {
                    file.Write(buffer, 0, buffer.Length);
                }
            }
        }

        public bool LoadFromFile(string fileName)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Returns false without touching the contents when the file is absent; otherwise
                // LoadFromStream clears the contents and replaces them.
                if (store.FileExists(fileName))
                {
                    using (IsolatedStorageFileStream file = store.OpenFile(fileName, FileMode.Open))
                    {
                        byte[] buffer = new byte[file.Length];
                        file.Read(buffer, 0, (int)file.Length);

                        using (MemoryStream stream = new MemoryStream(buffer))
                        {
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                LoadFromStream(sr);
                                // True means the file was read, even if its text yields an empty
                                // container.
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the application's isolated store without loading anything.
        /// </summary>
        public static bool FileExists(string fileName)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(fileName);
            }
        }
    }
}
