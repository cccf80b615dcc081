/*
 * Keeps a two-way lookup between style names and style ids, so a style can be found by either key
 * and a name can be checked for use. The two dictionaries must stay in step: every add writes both
 * and every remove deletes both. As a result, a name maps to one id and an id maps to one name.
 * Style objects are reduced to their Id and Name before any change.
 */
namespace Telrarex.Styles
{
    using System;
    using System.Collections.Generic;

    internal class NameIdMap
    {
        private SortedDictionary<string, Guid> m_nameToId = new SortedDictionary<string, Guid>();
        private Dictionary<Guid, string> m_idToName = new Dictionary<Guid, string>();

        public Guid this[string name]
        {
            get
            {
                Guid guid;
                // An unknown name returns Guid.Empty instead of throwing.
                if (this.m_nameToId.TryGetValue(name, out guid))
                {
                    return guid;
                }
                return Guid.Empty;
            }
        }

        public string this[Guid id]
        {
            get
            {
                string str;
                // An unknown id returns null.
                if (this.m_idToName.TryGetValue(id, out str))
                {
                    return str;
                }
                return null;
            }
        }

        public ICollection<string> GetNames()
        {
            // Names come back in sorted order because the name side is a SortedDictionary.
            return this.m_nameToId.Keys;
        }

        public bool IsUnusedName(string name)
        {
            return !this.m_nameToId.ContainsKey(name);
        }

        public void AddName(Style style)
        {
            this.AddName(style.Id, style.Name);
        }

        public void RemoveName(Style style)
        {
            this.RemoveName(style.Id);
        }

        public void ResetName(Style style)
        {
            // Removing first lets a renamed style register under its new name. For example, id1
            // mapped to "A", with style.Name now "B", ends as id1 → "B".
            this.RemoveName(style);
            this.AddName(style);
        }

        public bool ResetName(Guid id, string name)
        {
            // Only ids already present are re-added. An unknown id returns false and is not added
            // by this method.
            if (this.RemoveName(id))
            {
                this.AddName(id, name);
                return true;
            }
            return false;
        }

        private void AddName(Guid id, string name)
        {
            // Adding the same name with the same id changes nothing; the same name with a
            // different id throws.
            if (this.m_nameToId.ContainsKey(name))
            {
                if (this.m_nameToId[name] != id)
                {
                    throw new Exception("Non unique name addition");
                }
            }
            else
            {
                // Giving a second name to an id that already has one throws, so a rename must go
                // through ResetName. Example: with "A" → id1, AddName(id1, "B") throws.
                if (this.m_idToName.ContainsKey(id))
                {
                    throw new Exception("Name duplication for the same id");
                }
                this.m_nameToId[name] = id;
                this.m_idToName[id] = name;
            }
        }

        private bool RemoveName(Guid id)
        {
            string name;
            if (this.m_idToName.TryGetValue(id, out name))
            {
                this.m_nameToId.Remove(name);
                this.m_idToName.Remove(id);
                return true;
            }
            return false;
        }
    }
}
