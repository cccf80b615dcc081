/*
 * Keeps in-memory registries of styles for AutoCAD drawings and copies named styles from a
 * template drawing into a target drawing. StyleTable is a Guid-keyed dictionary whose readers take
 * locked array snapshots. TypedStyleGroup extends it for one entity type, adding a name/Id map and
 * tracking of the default style. StylesDictionary holds one flat common table plus one group per
 * entity type, and routes every add and remove through both. When NeedUpdate is raised it marks
 * drawing-only styles obsolete; on the next access it reloads from the database and drops the
 * styles still marked. ReferencedStylesMap records child-to-parent style links, and
 * DWGTemplateManager caches the template's style names per DWGStyleType and clones the missing
 * ones into a drawing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Ar = Autodesk.AutoCAD.Runtime;
using Ap = Autodesk.AutoCAD.ApplicationServices;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using Dw = Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Styles
{
    /// <summary>
    /// Стиль-таблица
    /// Содержит стили для всех поддерживаемые объектов БД
    /// </summary>
    [Serializable]
    internal class StyleTable : Dictionary<Guid, Style>
    {
        #region Конструктор
        /// <summary>
        /// Синхронизирующий объект для потокобезопасного доступа
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Exposes the same object the table locks on internally, so a caller such as
        /// StylesDictionary.GetStyles can hold it across several steps; Monitor locks are
        /// re-entrant, so the table's own methods still work inside it.
        /// </summary>
        internal object Lock { get { return m_lock; } }
        #endregion
        /// <summary>
        /// Очистить стили
        /// </summary>
        /// <param name="flags">Флаги очистки</param>
        public void Clear(StyleFlags flags)
        {
            // Iterates over a snapshot so Remove can change the dictionary during the loop. A
            // style goes if any of its flags overlap the argument: with flags 0b0110, a style
            // flagged 0b0010 is removed and one flagged 0b1000 stays. Remove is virtual, so in a
            // TypedStyleGroup the name map is updated too.
            Style[] styles = GetStyles();
            foreach (Style style in styles)
                if ((style.Flags & flags) != 0)
                    Remove(style);
        }

        #region Доступ к стилям
        /// <summary>
        /// Доступ к коллекции стилей
        /// </summary>
        public Style[] GetStyles()
        {
            // The array is copied while the lock is held, so later changes to the table do not
            // affect the returned array.
            Style[] styles = null;
            lock (m_lock)
                styles = Values.ToArray();
            return styles;
        }

        /// <summary>
        /// Доступ к коллекции стилей из UserProfile
        /// </summary>
        public Style[] GetUserProfileStyles()
        {
            // Filters a snapshot rather than the live dictionary; an empty table or no profile
            // styles gives an empty array, never null.
            Style[] styles = GetStyles();
            List<Style> resultStyles = new List<Style>();
            foreach (Style st in styles)
                if (st.FromUserProfile)
                    resultStyles.Add(st);
            return resultStyles.ToArray();
        }
        #endregion

        #region Добавление стилей

        /// <summary>
        /// Добавить стиль к таблице
        /// </summary>
        /// <param name="style">Добавляемый объект стиля</param>
        public virtual void Add(Style style)
        {
            // Dictionary.Add throws ArgumentException if a style with the same Id is already
            // present.
            lock (m_lock)
                Add(style.Id, style);
        }

        /// <summary>
        /// Добавить стиль к таблице
        /// </summary>
        /// <param name="style">Добавляемый объект стиля</param>
        /// <param name="overwrite">Перезаписать, если такой элемент существует</param>
        public virtual void Add(Style style, bool overwrite)
        {
            // Without overwrite a duplicate Id throws as in Add(Style); with overwrite the indexer
            // replaces the stored instance for that Id.
            lock (m_lock)
                if (!overwrite)
                    Add(style.Id, style);
                else
                    this[style.Id] = style;
        }

        /// <summary>
        /// Добавить элемент стиля из объекта DBObject
        /// </summary>
        public virtual bool AddIfAbsent(Style style)
        {
            lock (m_lock)
            {
                Style exStyle;

                // When the Id is already present, the stored instance, not the argument, gets
                // IsObsolete cleared and false is returned. This is how a reload keeps an existing
                // style from being dropped by StylesDictionary.Update.
                if (TryGetValue(style.Id, out exStyle))
                {
                    exStyle.IsObsolete = false;
                    return false;
                }
                else
                {
                    Add(style.Id, style);
                    return true;
                }
            }
        }

        /// <summary>
        /// Удалить стиль
        /// </summary>
        /// <param name="style">Удаляемый стиль</param>
        public virtual bool Remove(Style style)
        {
            // Removes by Id only; returns false when no entry has that Id, whatever instance was
            // passed.
            lock (m_lock)
                return Remove(style.Id);
        }

        /// <summary>
        /// Метод доступа к объекту стиля по идентификатору
        /// </summary>
        /// <param name="id">Идентификатор объекта стиля</param>
        public Style Get(Guid id)
        {
            // Reads without taking the lock and returns null for an unknown Id instead of
            // throwing.
            Style res;
            if (TryGetValue(id, out res))
                return res;
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Типизированная группа стилей
    /// </summary>
    [Serializable]
    internal class TypedStyleGroup : StyleTable
    {
        /// <summary>
        /// Сведения о менеджере
        /// </summary>
        public bool IsManagedInstance
        {
            // A group counts as managed only when its owner dictionary exists and was itself built
            // with a StyleManager owner.
            get { return (m_owner != null && m_owner.IsManagedInstance); }
        }

        #region Конструктор
        /// <summary>
        /// Объект-владелец (хранилище стилей)
        /// </summary>
        private StylesDictionary m_owner;

        /// <summary>
        /// Тип объекта, к которому относятся стили
        /// </summary>
        private Type m_entityType;

        /// <summary>
        /// Тип, реализующий функционал данного стиля
        /// </summary>
        private Type m_styleType;

        /// <summary>
        /// Конструктор (internal)
        /// </summary>
        /// <param name="owner">Владелец</param>
        /// <param name="entityType">Тип объектов, которые поддерживает стиль</param>
        internal TypedStyleGroup(StylesDictionary owner, Type entityType)
        {
            m_owner = owner;
            m_entityType = entityType;
            // The style implementation type is resolved once, from the entity type, when the group
            // is created.
            m_styleType = StyleManager.GetStyleType(entityType);
        }

        #endregion

        private int _Hash { get { return this.GetHashCode(); } }

        #region Методы доступа к стилям
        /// <summary>
        /// Проверить, не используется ли имя в группе
        /// </summary>
        /// <param name="name">Проверяемое имя</param>
        /// <returns>true, если имя не используется</returns>
        public bool IsUnusedName(string name)
        {
            // Name lookups are delegated to the NameIdMap, which is kept in step by the Add and
            // Remove overrides below.
            return m_map.IsUnusedName(name);
        }

        /// <summary>
        /// Получить неиспользуемое имя
        /// </summary>
        public string GetUnusedName(string baseName)
        {
            // The candidate name is checked against a snapshot of this group's styles only.
            return StyleManager.GetUnusedStyleName(baseName, GetStyles(), true);
        }

        /// <summary>
        /// Проверить, является ли имя стиля уникальным без учета регистра
        /// </summary>
        /// <param name="style">Проверяемый стиль</param>
        /// <returns>true, если имя уникальное</returns>
        public bool HasUniqueName(Style style)
        {
            // A style keeps a unique name either when the map already holds this exact name under
            // its own Id, or when no style in the group uses the name. For example, style A named
            // "Main" renamed to "Main" gives true, while renaming it to "Other", already held by
            // B, gives false. The first test uses == and is therefore ordinal.
            string name = style.Name;
            string styleName = m_map[style.Id];

            if (styleName == name)
                return true;
            if (m_map.IsUnusedName(name))
                return true;
            return false;
        }

        /// <summary>
        /// Проверить, является ли идентификатор-имя пару уникальной
        /// </summary>
        /// <param name="id">Проверяемый идентификатор</param>
        /// <param name="name">Проверяемое имя</param>
        /// <returns>true, если пара уникальна</returns>
        public bool IsUniqueName(Guid id, string name)
        {
            // Applies the same two-step rule as HasUniqueName to an arbitrary Id and name, so a
            // name can be checked before any style carries it.
            string styleName = m_map[id];

            if (styleName == name)
                return true;
            if (m_map.IsUnusedName(name))
                return true;
            return false;
        }

        /// <summary>
        /// Получить идентификатор стиля по имени (без учета регистра) или Guid.Null
        /// </summary>
        public Guid GetStyleIdByName(string name)
        {
            // Returns whatever the map gives for the name; GetStyleByName treats Guid.Empty as
            // "not found".
            return m_map[name];
        }

        /// <summary>
        /// Найти объект стиля по имени (без учета регистра)
        /// </summary>
        public Style GetStyleByName(string name)
        {
            // An unknown name maps to Guid.Empty, so null is returned without touching the table;
            // a name still in the map but with no stored style also yields null through Get.
            Guid id = m_map[name];
            if (id == Guid.Empty)
                return null;
            return Get(id);
        }

        /// <summary>
        /// Получить имя стиля по идентификатору или null
        /// </summary>
        public string GetStyleName(Guid id)
        {
            // Comes from the name map, not from the stored Style object, so it reflects the last
            // name registered through AddName or ResetName.
            return m_map[id];
        }

        /// <summary>
        /// Получить имена стилей (без учета регистра)
        /// </summary>
        public ICollection<string> GetStyleNames()
        {
            return m_map.GetNames();
        }
        

        /// <summary>
        /// Изменить имя стиля
        /// </summary>
        /// <param name="id">Идентификатор стиля</param>
        /// <param name="name">Новое имя</param>
        /// <returns>Результат операции</returns>
        public bool ResetStyleName(Guid id, string name)
        {
            // Only the map entry changes; the Style object's own Name is not touched here.
            return m_map.ResetName(id, name);
        }
        #endregion

        #region Добавление и удаление стилей

        /// <summary>
        /// Добавить стиль в группу
        /// </summary>
        public override void Add(Style style)
        {
            // The order matters. The base add runs first, so a duplicate Id throws before the map
            // is touched. Managed groups then force a unique name and attach the group, and only
            // afterwards is the name recorded, so the map holds the final name.
            base.Add(style);
            if (IsManagedInstance)
            {
                style.ForceUniqueName(this);
                style.SetGroup(this);
            }

            m_map.AddName(style);
        }

        /// <summary>
        /// Добавить стиль в группу
        /// </summary>
        public override void Add(Style style, bool overwrite)
        {
            // Same order as Add(Style). With overwrite the map entry is reset instead of added,
            // matching the indexer replacement done by the base class.
            base.Add(style, overwrite);
            if (IsManagedInstance)
            {
                style.ForceUniqueName(this);
                style.SetGroup(this);
            }

            if (overwrite)
                m_map.ResetName(style);
            else
                m_map.AddName(style);
        }

        /// <summary>
        /// Добавить элемент стиля из объекта DBObject
        /// </summary>
        public override bool AddIfAbsent(Style style)
        {
            // For a new style: rename and attach when managed, and record the name only if it is
            // still unused. For an existing Id, the passed instance is still renamed and attached
            // when managed, but the map is left as it is and false is returned.
            if (base.AddIfAbsent(style))
            {
                if (IsManagedInstance)
                {
                    style.ForceUniqueName(this);
                    style.SetGroup(this);
                }
                if (m_map.IsUnusedName(style.Name))
                    m_map.AddName(style);
                return true;
            }
            if (IsManagedInstance)
            {
                style.ForceUniqueName(this);
                style.SetGroup(this);
            }
            return false;
        }

        /// <summary>
        /// Удалить стиль из группы
        /// </summary>
        public override bool Remove(Style style)
        {
            // The name is removed from the map even when the table held no entry for the style's
            // Id.
            bool res = base.Remove(style);
            m_map.RemoveName(style);

            return res;
        }

        /// <summary>
        /// Удалить стиль/группу из группы
        /// </summary>
        public bool Remove(Guid id)
        {
            // Looks up the stored instance first so its registered name can be dropped. An unknown
            // Id returns false and leaves the map untouched. StylesDictionary calls this overload
            // through a TypedStyleGroup reference.
            bool res = false;
            Style style = Get(id);
            if (style != null)
            {
                m_map.RemoveName(style);
                res = base.Remove(id);
            }
            return res;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Тип, реализующий функционал данного стиля
        /// </summary>
        public Type StyleType { get { return m_styleType; } }

        /// <summary>
        /// Тип объекта, к которому относятся стили
        /// </summary>
        public Type EntityType { get { return m_entityType; } }

        /// <summary>
        /// Стиль по умолчанию
        /// </summary>
        public Style DefaultStyle
        {
            get
            {
                // The fallback chain is current default, then non-drawing default, then the
                // predefined style for the entity type. In the last case m_defaultId is set
                // directly rather than through DefaultStyleId, so the predefined Id is stored even
                // though the table may not contain it. With both Ids Empty, both lookups return
                // null and the predefined style is used.
                Style style = Get(m_defaultId);

                if (style == null)
                {
                    style = Get(m_nonDrawingDefaultId);
                    if (style == null)
                    {
                        style = StyleManager.GetPredefinedStyle(m_entityType);
                        m_defaultId = style.Id;
                    }
                }
                return style;
            }
            set
            {
                // Null resets to the non-drawing default or, failing that, the predefined style.
                // This goes through DefaultStyleId, which applies it only if that Id is in this
                // table and differs from the current default.
                if (value == null)
                {
                    Style style = Get(m_nonDrawingDefaultId);
                    if (style == null)
                        style = StyleManager.GetPredefinedStyle(m_entityType);
                    DefaultStyleId = style.Id;
                }
                else
                {
                    // A reference comparison on Group means only a style attached to this group
                    // can become the default; any other value is ignored silently.
                    if ((object)value.Group == (object)this)
                        DefaultStyleId = value.Id;
                }
            }
        }

        /// <summary>
        /// Идентификатор стиля по умолчанию
        /// </summary>
        public Guid DefaultStyleId
        {
            get { return m_defaultId; }
            set
            {
                Style style;
                // The assignment is ignored when it equals the current default or is not a key in
                // this table. Profile and predefined styles are also stored as the non-drawing
                // default, so they can still be found after drawing-only styles are removed.
                if (value != m_defaultId && TryGetValue(value, out style))
                {
                    if (style.FromUserProfile || style.IsPredefined)
                    {
                        // Пытаемся запомнить последний использованный стиль
                        m_nonDrawingDefaultId = value;
                        m_defaultId = value;
                    }
                    else
                        m_defaultId = value;
                }
            }
        }

        /// <summary>
        /// Идентификатор стиля по умолчанию у исключаемого типа объекта
        /// </summary>
        public Guid NonDrawingDefaultStyleId
        {
            // Returns the current default when it is a profile or predefined style. Otherwise it
            // returns the remembered non-drawing Id, which is Guid.Empty if none was ever set.
            get
            {
                Style style = Get(m_defaultId);

                if (style != null)
                {
                    if (style.FromUserProfile || style.IsPredefined)
                        return m_defaultId;
                }
                return m_nonDrawingDefaultId;
            }
        }
        #endregion

        #region Поля-члены
        /// <summary>
        /// Идентификатор стиля по умолчанию
        /// </summary>
        private Guid m_defaultId = Guid.Empty;

        /// <summary>
        /// Идентификатор стиля по умолчанию (исключаемого типа объекта)
        /// </summary>
        private Guid m_nonDrawingDefaultId = Guid.Empty;

        /// <summary>
        /// Карта идентификатор-имя
        /// </summary>
        private NameIdMap m_map = new NameIdMap();
        #endregion
    }

    /// <summary>
    /// Словарь стилей
    /// </summary>
    [Serializable]
    internal class StylesDictionary : Dictionary<Type, TypedStyleGroup>
    {
        /// <summary>
        /// Владелец (для классов, не поддерживающих DwgReader, например, RegenContext, ViewportStyle)
        /// </summary>
        private StyleManager m_owner;
        /// <summary>
        /// БД (для классов, не поддерживающих DwgReader, например, RegenContext)
        /// </summary>
        private Dw.Database m_database;

        /// <summary>
        /// Writes go through SetNeedUpdate, which acts only on a false-to-true change; assigning
        /// false does not clear a pending flag, which only Update clears.
        /// </summary>
        public bool NeedUpdate
        {
            get { return m_needUpdate; }
            set { SetNeedUpdate(value); }
        }

        /// <summary>
        /// m_needUpdate marks a pending resynchronisation. m_updateCycle is true while Update runs,
        /// which stops re-entry, since Update calls Remove and LoadStyles, and those reach
        /// CheckForUpdate.
        /// </summary>
        bool m_needUpdate;
        bool m_updateCycle;

        /// <summary>
        /// Managed when built with a StyleManager. Unmanaged instances remove a type group once it
        /// becomes empty, and never mark styles for update.
        /// </summary>
        public bool IsManagedInstance
        {
            get { return (m_owner != null); }
        }

        /// <summary>
        /// May be null; in that case the update logic works on the active document's database
        /// instead.
        /// </summary>
        public Dw.Database Database { get { return m_database; } }

        public StylesDictionary(StyleManager owner, Dw.Database db)
        {
            m_owner = owner;
            m_database = db;
        }

        /// <summary>
        /// Groups are cleared under this dictionary's lock, then the common table is cleared under
        /// its own lock.
        /// </summary>
        public void Clear()
        {
            lock (m_lock)
               base.Clear();
            m_common.Clear();
        }

        /// <summary>
        /// Matching styles are removed from the common table and from every group, but groups left
        /// empty stay in the dictionary.
        /// </summary>
        public void Clear(StyleFlags flags)
        {
            m_common.Clear(flags);

            TypedStyleGroup[] groups = GetStyleGroups();
            foreach (TypedStyleGroup group in groups)
                group.Clear(flags);
        }

        /// <summary>
        /// A pending update runs before the change. The group is created on demand, and the common
        /// add comes first, so a duplicate Id throws there before the group is touched. Although t
        /// is typed as StyleTable, the virtual call reaches TypedStyleGroup.Add and updates its
        /// name map.
        /// </summary>
        public void Add(Style style)
        {
            CheckForUpdate();
            StyleTable t = ForceTable(style.EntityType);

            m_common.Add(style);
            t.Add(style);
        }

        /// <summary>
        /// Unlike Add(Style), the common table is updated before the group is looked up or created.
        /// </summary>
        public void Add(Style style, bool overwrite)
        {
            CheckForUpdate();
            m_common.Add(style, overwrite);
            StyleTable t = ForceTable(style.EntityType);

            t.Add(style, overwrite);
        }

        /// <summary>
        /// Both tables are always asked because the results are stored before being combined. The
        /// result is true if either one added the style; for example, a style present in common but
        /// missing from its group gives true.
        /// </summary>
        public bool AddIfAbsent(Style style)
        {
            CheckForUpdate();
            bool bRes1 = m_common.AddIfAbsent(style);
            StyleTable t = ForceTable(style.EntityType);
            bool bRes2 = t.AddIfAbsent(style);

            return bRes1 || bRes2;
        }

        /// <summary>
        /// Looks up by Id in the flat common table, so the entity type does not need to be known.
        /// </summary>
        public Style Get(Guid id)
        {
            CheckForUpdate();
            return m_common.Get(id);
        }

        /// <summary>
        /// Returns null when no group exists for the type or the group has no such Id.
        /// </summary>
        public Style Get(Type entityType, Guid id)
        {
            CheckForUpdate();
            TypedStyleGroup t;
            if (TryGetValue(entityType, out t))
                return t.Get(id);
            return null;
        }

        /// <summary>
        /// The group is found from the passed style's EntityType. In unmanaged instances a group
        /// emptied by this removal is dropped under the lock. The result is true if either the
        /// common table or the group removed the entry.
        /// </summary>
        public bool Remove(Style style)
        {
            CheckForUpdate();
            bool bRes1 = m_common.Remove(style.Id);
            TypedStyleGroup t;
            if (TryGetValue(style.EntityType, out t))
            {
                bool bRes2 = t.Remove(style.Id);
                if (!IsManagedInstance && t.Count == 0)
                    lock (m_lock)
                        Remove(style.EntityType);
                bRes1 |= bRes2;
            }
            return bRes1;
        }

        /// <summary>
        /// The stored instance is found in the common table to learn its entity type. The returned
        /// value reflects only the common-table removal; the group's result is discarded, and an
        /// unknown Id returns false.
        /// </summary>
        public bool Remove(Guid id)
        {
            CheckForUpdate();
            Style style;
            if (m_common.TryGetValue(id, out style))
            {
                bool bRes1 = m_common.Remove(style.Id);
                TypedStyleGroup t;
                if (TryGetValue(style.EntityType, out t))
                    t.Remove(style.Id);
                if (!IsManagedInstance && t.Count == 0)
                    lock (m_lock)
                        Remove(style.EntityType);
                return bRes1;
            }
            return false;
        }

        /// <summary>
        /// Checks for an existing group without the lock and adds a new group under it; the new
        /// group's owner is this dictionary.
        /// </summary>
        private StyleTable ForceTable(Type entityType)
        {
            TypedStyleGroup t;
            if (TryGetValue(entityType, out t))
                return t;
            t = new TypedStyleGroup(this, entityType);
            lock (m_lock)
                Add(entityType, t);
            return t;
        }

        /// <summary>
        /// The common table's lock is held while any pending update runs and the snapshot is taken,
        /// so the array reflects the state right after the update; the re-entrant lock lets
        /// m_common.GetStyles lock again.
        /// </summary>
        public Style[] GetStyles()
        {
            lock (m_common.Lock)
            {
                CheckForUpdate();
                return m_common.GetStyles();
            }
        }

        /// <summary>
        /// An entity type with no group gives an empty array, not null.
        /// </summary>
        public Style[] GetStyles(Type entityType)
        {
            CheckForUpdate();
            TypedStyleGroup t;
            if (TryGetValue(entityType, out t))
                return t.GetStyles();
            return new Style[0];
        }

        public TypedStyleGroup GetStyleGroup(Type entityType)
        {
            CheckForUpdate();
            TypedStyleGroup t;
            if (TryGetValue(entityType, out t))
                return t;
            return null;
        }

        /// <summary>
        /// Array snapshot of the groups taken under the lock, so callers such as Clear(StyleFlags)
        /// can iterate while groups change.
        /// </summary>
        public TypedStyleGroup[] GetStyleGroups()
        {
            TypedStyleGroup[] types;
            lock (m_lock)
                types = Values.ToArray();
            return types;
        }

        /// <summary>
        /// Returns null when no document is active, so callers must handle a missing database.
        /// </summary>
        private Dw.Database ActiveDatabase
        {
            get
            {
                Ap.Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                return (doc == null) ? null : doc.Database;
            }
        }
        /// <summary>
        /// No-op when the value is unchanged or an update is running. On a false-to-true change,
        /// with an owner and a database (its own or the active one), each style the manager knows
        /// by this Id is marked obsolete and queued in m_removedStyles, unless it is predefined,
        /// from the user profile, or present in another database. If there is no owner or no
        /// database, it returns early and the flag stays false.
        /// </summary>
        void SetNeedUpdate(bool value)
        {
            if (m_needUpdate == value || m_updateCycle)
                return;

            if (!m_needUpdate && value)
            {
                lock (m_lock)
                {
                    if (m_owner == null)
                        return;

                    Dw.Database currentdb = m_database;
                    if (currentdb == null)
                    {
                        currentdb = ActiveDatabase;
                        if (currentdb == null)
                            return;
                    }
                    m_removedStyles.Clear();

                    Style[] ss = m_common.GetStyles();
                    foreach (Style obj in ss)
                    {
                        Style loc = m_owner[obj.Id];
                        if (loc != null && !loc.IsPredefined && !loc.FromUserProfile && !m_owner.IsPresentInOtherDatabases(loc.Id, currentdb))
                        {
                            loc.IsObsolete = true;
                            m_removedStyles[loc.Id] = loc;
                        }
                    }
                    m_needUpdate = true;
                }
            }
        }

        /// <summary>
        /// Called at the start of most accessors, so the resynchronisation requested by NeedUpdate
        /// happens lazily on the next access.
        /// </summary>
        public void CheckForUpdate()
        {
            if (m_needUpdate)
                Update();
        }

        /// <summary>
        /// The flag is cleared at once and m_updateCycle guards re-entry. If the database was
        /// disposed, its styles are handed to the owner for removal, or everything is cleared.
        /// Otherwise styles are reloaded, and queued styles whose IsObsolete flag survived the
        /// reload are removed. Any exception ends the update silently, and finally always resets
        /// m_updateCycle.
        /// </summary>
        private void Update()
        {
            if (m_updateCycle)
                return;

            try
            {
                m_updateCycle = true;
                m_needUpdate = false;

                Dw.Database currentDb = m_database;
                if (m_database != null)
                {
                    if (m_database.IsDisposed)
                    {
                        if (m_owner != null)
                            m_owner.RemoveDatabaseStyles(m_database);
                        else
                            Clear();
                        return;
                    }
                }
                else
                    currentDb = ActiveDatabase;

                StyleManager.Instance.LoadStyles(currentDb, false);

                // AddIfAbsent clears IsObsolete on styles that are found again, so only those
                // missing from the reloaded data are still flagged here.
                foreach (Style style in m_removedStyles.Values)
                {
                    if (style.IsObsolete)
                        Remove(style.Id);
                }
                m_removedStyles.Clear();
            }
            catch (Exception)
            {
            }
            finally
            {
                m_updateCycle = false;
            }
        }

        /// <summary>
        /// Styles marked obsolete by SetNeedUpdate and waiting for Update to confirm or drop them;
        /// keyed by Id, so a style is queued only once.
        /// </summary>
        private Dictionary<Guid, Style> m_removedStyles = new Dictionary<Guid, Style>();

        /// <summary>
        /// Flat table of every style across all entity types; it is the single source for Id
        /// lookups and the Guid-level part of each add or remove.
        /// </summary>
        private StyleTable m_common = new StyleTable();

        /// <summary>
        /// Guards only the type-to-group dictionary; the common table uses its own lock, exposed as
        /// m_common.Lock.
        /// </summary>
        private object m_lock = new object();
    }

    /// <summary>
    /// Карта вложенных стилей
    /// Реализует словарь "Дочерний стиль" - список родительских стилей
    /// Такой подход позволяет определять, какие стили используются в текущий момент объектами
    /// и какие родительские стили использует дочерний
    /// </summary>
    class ReferencedStylesMap
    {
        #region Отношения детей и родителей

        /// <summary>
        /// Словарь "Дочерний стиль" - список родительских стилей
        /// </summary>
        private Dictionary<Guid, List<Guid>> m_childToParent = new Dictionary<Guid, List<Guid>>();

        /// <summary>
        /// Добавить вложенный стиль к родительскому
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="childId"></param>
        public void Add(Guid parentId, Guid childId)
        {
            // The first parent creates the list. Repeated pairs are not stored twice, so one
            // Remove fully detaches a parent.
            List<Guid> parentIds;
            if (!m_childToParent.TryGetValue(childId, out parentIds))
            {
                parentIds = new List<Guid>();
                parentIds.Add(parentId);
                m_childToParent.Add(childId, parentIds);
                return;
            }
            if (!parentIds.Contains(parentId))
                parentIds.Add(parentId);
        }
        /// <summary>
        /// Удалить вложенный стиль у родительского
        /// </summary>
        /// <param name="parentId">Родительский идентификатор</param>
        /// <param name="childId">Дочерний идентификатор</param>
        public void Remove(Guid parentId, Guid childId)
        {
            // An unknown child is ignored; an emptied list stays in the dictionary with no
            // parents.
            List<Guid> parentIds;
            if (!m_childToParent.TryGetValue(childId, out parentIds))
                return;
            parentIds.Remove(parentId);
        }

        /// <summary>
        /// Обновление стиля (сначала - удалить вложенный стиль у родительского, потом - добавить вновь)
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="oldChildId"></param>
        /// <param name="newChildId"></param>
        public void Update(Guid parentId, Guid oldChildId, Guid newChildId)
        {
            // Removing before adding means that when oldChildId equals newChildId the parent is
            // still linked afterwards.
            Remove(parentId, oldChildId);
            Add(parentId, newChildId);
        }

        #endregion

        /// <summary>
        /// Есть ли родительские стили из пользовательского профиля
        /// </summary>
        /// <param name="childId"></param>
        /// <returns></returns>
        public bool HasParentInUserProfile(Guid childId)
        {
            // Walks the list backwards so RemoveAt does not skip entries, pruning parents the
            // StyleManager no longer knows. It returns at the first parent from the user profile,
            // so entries at lower indexes are not checked or pruned in that call. Unknown children
            // give false.
            List<Guid> parentIds;

            if (!m_childToParent.TryGetValue(childId, out parentIds))
                return false;
            // Почистить реально удаленые
            StyleManager manager = StyleManager.Instance;
            for (int i = parentIds.Count - 1; i >= 0; i--)
            {
                Guid parentId = parentIds[i];
                Style style = manager[parentId];
                if (style == null)
                {
                    parentIds.RemoveAt(i);
                    continue;
                }
                if (style.FromUserProfile)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Быстро удалить Все
        /// </summary>
        public void Clear()
        {
            // Drops all child-to-parent links at once; parent styles themselves are not affected.
            m_childToParent.Clear();
        }

        /// <summary>
        /// Получить идентификаторы родителей
        /// </summary>
        /// <param name="childId"></param>
        public Guid[] GetParentStyles(Guid childId)
        {
            // Returns a copy, so callers cannot change the stored list; an unknown child gives an
            // empty array.
            List<Guid> ids;
            if (m_childToParent.TryGetValue(childId, out ids))
                return ids.ToArray();
            return new Guid[0];
        }
    }

    /// <summary>
    /// DWGTemplateManager - модуль управления стилями создаваемых документов
    /// </summary>
    class DWGTemplateManager
    {
        /// <summary>
        /// Статический объект-экземпляр
        /// </summary>
        private static DWGTemplateManager g_Manager = null;

        /// <summary>
        /// Доступ к объекту менеджера стилей
        /// </summary>
        public static DWGTemplateManager Instance
        {
            // Created lazily on first access without locking, and kept for the life of the
            // process.
            get
            {
                if (g_Manager == null)
                    g_Manager = new DWGTemplateManager();
                return g_Manager;
            }
        }

        /// <summary>
        /// MLeader and table styles are stored in dictionaries; the other supported types use
        /// symbol tables. A null database or an unlisted style type gives ObjectId.Null, which
        /// callers treat as "skip this type".
        /// </summary>
        internal ObjectId GetContainerId(Database db, DWGStyleType TSType)
        {
            if (db != null)
            {
                switch (TSType)
                {
                    case DWGStyleType.TextStyle:
                        return db.TextStyleTableId;
                    case DWGStyleType.DimensionStyle:
                        return db.DimStyleTableId;
                    case DWGStyleType.LinetypeStyle:
                        return db.LinetypeTableId;
                    case DWGStyleType.MLeaderStyle:
                        return db.MLeaderStyleDictionaryId;
                    case DWGStyleType.TableStyle:
                        return db.TableStyleDictionaryId;
                    case DWGStyleType.LayerTableRecord:
                        return db.LayerTableId;
                }
            }
            return ObjectId.Null;
        }
        #region DWGStyleManager_Old

        /// <summary>
        /// Словарь, который содержит имена загруженных стилей выбранного типа
        /// </summary>
        private Dictionary<DWGStyleType, HashSet<String>> _TemplateNames;

        #endregion DWGStyleManager_Old

        #region DWGStyleManager_Methods

        /// <summary>
        /// Функция возвращает список всех стилей выбранного типа
        /// </summary>
        /// <param name="TST">Тип стиля</param>
        /// <returns>Cписок имен стилей</returns>
        internal List<String> GetTemplateStyles(DWGStyleType TST)
        {
            // Names are loaded from the template at most once unless a reload is forced. A new
            // list is returned each time, so UseTemplateStyles can append to it without changing
            // the cache.
            LoadAvailableStyleNames(false);
            if (_TemplateNames != null && _TemplateNames.ContainsKey(TST))
            {
                return new List<String>(_TemplateNames[TST]);
            }
            return new List<String>();
        }

        /// <summary>
        /// Функция добавляет стили в документ
        /// </summary>
        /// <param name="db">Документ, в который необходимо скопировать стили</param>
        /// <param name="aStyleTypesAndNames">Типы стилей, за каждым из которых следуют имена стилей этого типа.</param>
        public void UseTemplateStyles(Database db, params Object[] aStyleTypesAndNames)
        {
            // Arguments are read as a sequence in which a DWGStyleType switches the current type
            // and each string is a name for it; strings before any type count as TextStyle, and
            // other objects are ignored. For example, (TextStyle, "A", "*", DimensionStyle, "B")
            // gives TextStyle: "A" plus every template text style, and DimensionStyle: "B".
            if (db == null || aStyleTypesAndNames.Length == 0) return;

            //To insert ALL styles of a type from the template, pass "*" as the style name
            // eg. UseTemplateStyles(db, DWGStyleType.TextStyle, "*", DWGStyleType.DimensionStyle, "*");

            Dictionary<DWGStyleType, List<String>> aStyleNamesDict = new Dictionary<DWGStyleType, List<string>>();
            //Отбираем стили, их которых нужно создавать
            int nStyles = 0;
            DWGStyleType templateStyleType = DWGStyleType.TextStyle;
            foreach (object obj in aStyleTypesAndNames)
            {
                if (obj is DWGStyleType)
                {
                    templateStyleType = (DWGStyleType)obj;
                    continue;
                }
                if (obj is string)
                {
                    string sStyleName = (string)obj;
                    // "*" expands to every name cached from the template for the current type; the
                    // expanded list is freshly built, so storing or appending it is independent of
                    // the cache.
                    if (sStyleName == "*")
                    {//We need to load all templates styles
                        List<string> aStyleNames = GetTemplateStyles(templateStyleType);
                        if (aStyleNames.Count > 0)
                        {
                            if (aStyleNamesDict.ContainsKey(templateStyleType))
                            {
                                aStyleNamesDict[templateStyleType].AddRange(aStyleNames);
                            }
                            else
                            {
                                aStyleNamesDict[templateStyleType] = aStyleNames;
                            }
                        }
                        continue;
                    }
                    if (!aStyleNamesDict.ContainsKey(templateStyleType)) aStyleNamesDict[templateStyleType] = new List<string>();
                    aStyleNamesDict[templateStyleType].Add(sStyleName);
                }

            }

            // Nothing was requested, so neither the drawing nor the template is opened.
            if (aStyleNamesDict.Count == 0) return;
            //Проверяем - есть ли эти стили в чертеже. Если есть - исключаем из списка
            nStyles = 0;
            // First pass: opens each target container read-only and drops names the drawing
            // already has. A missing container or a read error empties that type's list. nStyles
            // counts what remains to be copied.
            using (OpenCloseTransaction trans = new OpenCloseTransaction())
            {
                try
                {
                    foreach (KeyValuePair<DWGStyleType, List<string>> aStyleNames in aStyleNamesDict)
                    {
                        ObjectId dwgContainerId = GetContainerId(db, aStyleNames.Key);
                        if (dwgContainerId.IsNull)
                        {
                            aStyleNames.Value.Clear();
                            continue;
                        }
                        try
                        {

                            DBObject container = trans.GetObject(dwgContainerId, OpenMode.ForRead);
                            SymbolTable dwgContainerTable = container as SymbolTable;
                            DBDictionary dwgContainerDict = container as DBDictionary;
                            if (dwgContainerTable != null)
                            {
                                // Symbol tables are tested with Has and dictionaries with
                                // Contains, matching the two container kinds GetContainerId can
                                // return.
                                aStyleNames.Value.RemoveAll(sName => dwgContainerTable.Has(sName));
                            }
                            else if (dwgContainerDict != null)
                            {
                                aStyleNames.Value.RemoveAll(sName => dwgContainerDict.Contains(sName));
                            }
                            nStyles += aStyleNames.Value.Count;
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("Error reading styles: " + e.ToString());
                            aStyleNames.Value.Clear();
                        }
                    }
                }
                finally
                {
                    // The transaction only read objects, so committing in finally just closes it,
                    // even after an exception.
                    trans.Commit();
                }
            }
            //Копируем недостающие стили
            if (nStyles <= 0) return;
            try
            {
                // Second pass, reached only if at least one name is missing. The template is read
                // into a side database without a document, sharing the file for reading, and the
                // name cache is built from it if it was never created.
                using (Database templateDb = new Database(false, true))
                {
                    templateDb.ReadDwgFile(TempateDWGName, FileShare.Read, true, "");
                    //Если лист стилей по-какой-то неведомой причине еще не создан - создаем его.
                    if (_TemplateNames == null) LoadAvailableStyleNames(templateDb, false);

                    using (Transaction templateTrans = templateDb.TransactionManager.StartTransaction())
                    {
                        //Варианты фиксируем только в нужном нам документе.
                        using (Transaction dbTrans = db.TransactionManager.StartTransaction())
                        {
                            foreach (KeyValuePair<DWGStyleType, List<string>> aStyleNames in aStyleNamesDict)
                            {
                                if (aStyleNames.Value.Count == 0) continue;
                                try
                                {
                                    // Collects the template Ids of the remaining names for this
                                    // type and clones them into the matching target container.
                                    // DuplicateRecordCloning.Ignore keeps any record of the same
                                    // name already in the drawing. A failure for one type is
                                    // logged and the next type is still processed.
                                    IdMapping mapping = new IdMapping();
                                    ObjectIdCollection objIds = new ObjectIdCollection();

                                    ObjectId dwgContainerId = GetContainerId(templateDb, aStyleNames.Key);
                                    DBObject container = dwgContainerId.IsNull ? null : templateTrans.GetObject(dwgContainerId, OpenMode.ForRead);
                                    SymbolTable dwgContainerTable = container as SymbolTable;
                                    DBDictionary dwgContainerDict = container as DBDictionary;

                                    if (dwgContainerTable != null)
                                    {
                                        foreach (string styleName in aStyleNames.Value)
                                        {
                                            if (dwgContainerTable.Has(styleName))
                                                objIds.Add(dwgContainerTable[styleName]);
                                        }
                                    }
                                    else if (dwgContainerDict != null)
                                    {
                                        foreach (string styleName in aStyleNames.Value)
                                        {
                                            if (dwgContainerDict.Contains(styleName))
                                                objIds.Add(dwgContainerDict.GetAt(styleName));
                                        }
                                    }

                                    if (objIds.Count > 0)
                                    {
                                        ObjectId destContainerId = GetContainerId(db, aStyleNames.Key);
                                        if (!destContainerId.IsNull)
                                            templateDb.WblockCloneObjects(objIds, destContainerId, mapping, DuplicateRecordCloning.Ignore, false);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine("Error cloning " + aStyleNames.Key.ToString() + " styles: " + e.ToString());
                                }
                            }
                            // The target transaction is committed before the template one; the
                            // clones land in db.
                            dbTrans.Commit();
                        }
                        templateTrans.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure opening or reading the template is logged, and the method returns
                // without throwing.
                Trace.WriteLine("Error in cloning template styles: " + e.ToString());
            }
        }
        #endregion DWGStyleManager_Methods

        #region DWGStyleManager_ImplMethods
        /// <summary>
        /// Функция определяет имя файла-библиотеки, который содержит базовые стили
        /// </summary>
        public String TempateDWGName
        {
            get
            {
                // The template path is fixed relative to the directory of the executing assembly.
                return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Template\\DWGTemplates.dwg";
            }
        }
        /// <summary>
        /// Функция загружает имена стилей всех типов из файла-библиотеки
        /// </summary>
        /// <param name="bReload">true - загружет имена из источника, даже если они были загружены ранее</param>
        private void LoadAvailableStyleNames(bool bReload)
        {
            //Если словарь уже создан, то сразу выходим
            if (_TemplateNames != null && !bReload)
                return;
            // Reads the template file and rebuilds the cache from it. If reading fails, an empty
            // dictionary is left in place, so later calls without bReload do not retry and report
            // no template styles.
            using (Database db = new Database(false, true))
            {//Файл библиотеки с заводскими стилями.
                try
                {
                    db.ReadDwgFile(TempateDWGName, FileShare.Read, true, "");
                    LoadAvailableStyleNames(db, true);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error loading template database" + e.ToString());
                    if (_TemplateNames == null)
                    {
                        _TemplateNames = new Dictionary<DWGStyleType, HashSet<string>>();
                    }
                }
            }
        }
        /// <summary>
        /// Метод загружает имена стилей всех типов из базы данных.
        /// </summary>
        /// <param name="db">База данных</param>
        /// <param name="bReload">true - загружет имена из источника, даже если они были загружены ранее</param>
        private void LoadAvailableStyleNames(Database db, bool bReload)
        {
            //Если словарь уже создан, то сразу выходим
            if (_TemplateNames != null && !bReload)
                return;
            // A fresh dictionary replaces any previous one before reading; a null database leaves
            // it empty.
            _TemplateNames = new Dictionary<DWGStyleType, HashSet<string>>();
            if (db == null) return;

            using (OpenCloseTransaction trans = new OpenCloseTransaction())
            {
                // Each DWGStyleType with a container gets a set compared case-insensitively under
                // the current culture. Symbol-table names containing "$" are skipped, and empty
                // names are removed. An error in one type is logged and leaves that type's set
                // partly filled while the other types continue.
                foreach (DWGStyleType tst in Enum.GetValues(typeof(DWGStyleType)))
                {
                    try
                    {
                        ObjectId dwgContainerId = GetContainerId(db, tst);
                        if (dwgContainerId.IsNull)
                        {
                            continue;
                        }
                        _TemplateNames.Add(tst, new HashSet<String>(StringComparer.CurrentCultureIgnoreCase));
                        DBObject container = trans.GetObject(dwgContainerId, OpenMode.ForRead);
                        DBDictionary dwgContainerDict = container as DBDictionary;
                        SymbolTable dwgContainerTable = container as SymbolTable;
                        if (dwgContainerDict != null)
                        {//Словарь
                            foreach (DBDictionaryEntry styleEntry in dwgContainerDict)
                            {
                                _TemplateNames[tst].Add(styleEntry.Key);
                            }
                        }
                        else if (dwgContainerTable != null)
                        {//Таблица
                            foreach (ObjectId styleId in dwgContainerTable)
                            {
                                SymbolTableRecord stRecord = trans.GetObject(styleId, OpenMode.ForRead) as SymbolTableRecord;
                                if (stRecord.Name.Contains("$")) continue;
                                _TemplateNames[tst].Add(stRecord.Name);
                            }
                        }
                        _TemplateNames[tst].RemoveWhere(s => String.IsNullOrEmpty(s));
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("LoadAvailableStyleNames: " + e.ToString());
                    }
                }
                // Only reads were made, so the commit just ends the open-close transaction.
                trans.Commit();
            }
        }

        #endregion DWGStyleManager_ImplMethods
    }
}
