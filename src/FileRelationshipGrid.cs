/*
 * Displays the files an IEntityRelationshipGatherer collects, each with a check box, either as a
 * folder tree whose deeper nodes are made on demand or as a flat grid, and reports check changes
 * and gathering results to the hosting dialog. StartUp stores the gatherer, columns and customizer
 * and calls RefreshData. RefreshData gathers with the current RelationshipConfiguration, builds a
 * new GridDataModel that carries over the previous check states, reports the added and removed
 * entities, and replaces the current view through ShowView. Toolbar toggles and the settings
 * dialog go through ChangeConfiguration, which gathers again only when the configuration actually
 * differs. Both views read and write the EntityTag objects held by the GridDataModel, so a file
 * shown by several nodes or views has a single check state, and FolderTag derives a folder's state
 * from the files below it. A view raises its check changes to the grid, which refreshes the status
 * text before passing them on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;

using IEntity = Connectivity.Request.Foundation.Currency.IEntity;
using ImageInfo = Connectivity.Request.Foundation.Currency.ImageInfo;
using ImageInfoList = Connectivity.Request.Foundation.Currency.ImageInfoList;
using PropertyProvider = Connectivity.Explorer.Framework.PropertyProvider;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Shows the files a relationship gatherer collected (the selection and the files it uses,
    /// is used by or has attached), each with a check box, as a folder tree or a flat list. The
    /// check state is what dialogs like check-in and undo check-out act on; the toolbar changes
    /// which relationships are gathered.
    /// </summary>
    public partial class FileRelationshipGrid : FileRelationshipControl
    {
        #region Column names

        /// <summary>
        /// Field of the file name column, the first column of every view; extra columns compare
        /// against it to leave the name alone.
        /// </summary>
        public const string FileNameColumnName = "FileName";
        /// <summary>
        /// Name of the list view's data column that holds each row's EntityTag; FocusedEntity reads
        /// it, and RelationshipGridCustomizer.Apply never hides it.
        /// </summary>
        private const string TagColumnName = "Tag";
        /// <summary>
        /// Field names of the icon columns; together with FileNameColumnName they are the fixed
        /// columns that the list view's RelationshipGridCustomizer keeps in front of the property
        /// columns.
        /// </summary>
        private const string WarningIconColumnName = "WarningIcon";
        private const string StateImageColumnName = "StateImage";
        private const string SelectImageColumnName = "SelectImage";
        private const string EntityWeightFieldName = "EntityWeight";

        private static string FileNameColumnCaption
        {
            get { return Resource.FileRelationshipGrid_NameColumn; }
        }

        #endregion

        #region Events

        public delegate void EntityCheckStateChangedDelegate(object sender, EntityCheckStateChangedEventArgs e);

        /// <summary>
        /// The new check state of each entity that changed, by entity iteration id.
        /// </summary>
        public class EntityCheckStateChangedEventArgs : EventArgs
        {
            /// <summary>
            /// A null dictionary becomes an empty one, so handlers can enumerate EntityCheckStates
            /// without a null check. Each key is an EntityIterationId and each value is the state
            /// that entity now has.
            /// </summary>
            public EntityCheckStateChangedEventArgs(Dictionary<long, bool> entityCheckStates)
            {
                EntityCheckStates = entityCheckStates ?? new Dictionary<long, bool>();
            }

            public Dictionary<long, bool> EntityCheckStates { get; private set; }
        }

        public delegate void EntityCollectionChangedDelegate(object sender, EntityCollectionChangedEventArgs args);

        /// <summary>
        /// The entities the grid gained and lost when its files were gathered again.
        /// </summary>
        public class EntityCollectionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Null lists become empty ones. RefreshData fills both lists by comparing the entities
            /// shown before and after a new gathering, and raises this only when at least one list
            /// is non-empty.
            /// </summary>
            public EntityCollectionChangedEventArgs(List<IEntity> addedEntities, List<IEntity> removedEntities)
            {
                AddedEntities = addedEntities ?? new List<IEntity>();
                RemovedEntities = removedEntities ?? new List<IEntity>();
            }

            public List<IEntity> AddedEntities { get; private set; }

            public List<IEntity> RemovedEntities { get; private set; }
        }

        /// <summary>
        /// Passed on from the current view after the status text is refreshed; it carries only the
        /// entities whose state actually changed.
        /// </summary>
        public event EntityCheckStateChangedDelegate EntityCheckStateChanged;
        public event EntityCollectionChangedDelegate EntityCollectionChanged;
        /// <summary>
        /// UpdateViewStarted and UpdateViewCompleted bracket every RefreshData; Completed is raised
        /// from a finally block, so it also follows a gathering that throws.
        /// </summary>
        public event EventHandler UpdateViewStarted;
        public event EventHandler UpdateViewCompleted;
        /// <summary>
        /// Raised by ChangeConfiguration after the new configuration is stored and before the files
        /// are gathered again.
        /// </summary>
        public event EventHandler RelationshipOptionsChangedEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Width passed to each new view for its file name column.
        /// </summary>
        private const int PrimaryColumnWidth = 250;

        /// <summary>
        /// Set by StartUp and null before it; ChangeConfiguration checks for null to avoid
        /// gathering before StartUp.
        /// </summary>
        private IEntityRelationshipGatherer m_gatherer;
        private RelationshipGridColumns m_columns = new RelationshipGridColumns();
        private IEntityLookAndFeelCustomizer m_lookAndFeelCustomizer;
        private PropertyProvider m_propertyProvider;
        private RelationshipConfiguration m_relationshipConfig = new RelationshipConfiguration();
        /// <summary>
        /// ShowView builds the list view when this is ListView and the folder tree for any other
        /// value.
        /// </summary>
        private ViewOption m_currentView = ViewOption.FolderView;
        /// <summary>
        /// Replaced on every RefreshData; the previous model is passed to the new one only so that
        /// check states carry over.
        /// </summary>
        private GridDataModel m_gridDataModel;
        /// <summary>
        /// The view currently hosted; ShowView detaches it and disposes its control before building
        /// the next one.
        /// </summary>
        private BaseView m_view;
        /// <summary>
        /// Entities from the last gathering, kept so that RefreshData can work out which entities a
        /// new gathering added or removed.
        /// </summary>
        private List<IEntity> m_shownEntities = new List<IEntity>();

        #endregion

        /// <summary>
        /// Checkboxes, the element context menu and all three settings-dialog options start
        /// enabled; a host can switch them off through these properties.
        /// </summary>
        public FileRelationshipGrid()
        {
            ShowCheckboxes = true;
            ShowElementsContextMenu = true;
            IsIncludeAttachmentsOptionEnabled = true;
            IsIncludeLibraryFilesSettingEnabled = true;
            IsIncludeRelatedDocsSettingEnabled = true;
        }

        #region Properties

        /// <summary>
        /// The saved-layout context of the views ("CustomizableDialogCheckIn", ...).
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// When set, checking a file checks its visualization file with it.
        /// </summary>
        public bool BindDesignVisualizationFilesToParent { get; set; }

        public bool IsIncludeAttachmentsOptionEnabled { get; set; }

        public bool IsIncludeLibraryFilesSettingEnabled { get; set; }

        public bool IsIncludeRelatedDocsSettingEnabled { get; set; }

        public bool ShowCheckboxes { get; set; }

        public bool ShowElementsContextMenu { get; set; }

        public IEntityRelationshipGatherer RelationshipGatherer
        {
            get { return m_gatherer; }
        }

        public RelationshipConfiguration CurrentRelationshipConfiguration
        {
            get { return m_relationshipConfig; }
        }

        /// <summary>
        /// The entities whose box is checked, in gathering order; empty before StartUp.
        /// </summary>
        public List<IEntity> CheckedEntities
        {
            // Before StartUp there is no model, so an empty list is returned; afterwards each call
            // builds a new list from the current tags.
            get { return m_gridDataModel == null ? new List<IEntity>() : m_gridDataModel.CheckedEntities; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The relationships gathered when the grid starts; the toolbar changes them later.
        /// </summary>
        public void SetDefaultSettings(RelationshipConfiguration relationshipConfiguration)
        {
            // Stores a new configuration object built from the argument rather than the argument
            // itself, so the grid and the caller each hold their own object; null gives a default
            // configuration. The value is used by the next gathering, the first of which StartUp
            // runs.
            m_relationshipConfig = relationshipConfiguration != null
                ? new RelationshipConfiguration(relationshipConfiguration)
                : new RelationshipConfiguration();
        }

        /// <summary>
        /// The view shown first; the design view is shown as the folder view.
        /// </summary>
        public void SetDefaultView(ViewOption view)
        {
            // Only ListView is kept as given; FolderView and any other value, such as a design
            // view, become FolderView.
            m_currentView = view == ViewOption.ListView ? ViewOption.ListView : ViewOption.FolderView;
        }

        /// <summary>
        /// Gathers the relationships and shows the files. The columns are the extra columns of
        /// each view; the customizer decides each file's look, initial check state and lock.
        /// </summary>
        public void StartUp(IEntityRelationshipGatherer gatherer, RelationshipGridColumns columns, IEntityLookAndFeelCustomizer lookAndFeelCustomizer, PropertyProvider propertyProvider)
        {
            // Only the gatherer is required. Null columns become an empty set, and a null
            // customizer means everything starts checked and unlocked. A null property provider
            // means no property values are loaded.
            if (gatherer == null)
                throw new ArgumentNullException("gatherer");
            m_gatherer = gatherer;
            m_columns = columns ?? new RelationshipGridColumns();
            m_lookAndFeelCustomizer = lookAndFeelCustomizer;
            m_propertyProvider = propertyProvider;

            // AllColumns removes duplicates, so a column used by several views is attached to this
            // grid only once.
            foreach (RelationshipGridColumn column in AllColumns())
                column.SetParentGrid(this);

            // Gathers at once; this first RefreshData has no previous model, so initial check
            // states come from the customizer.
            RefreshData();
        }

        #endregion

        #region Toolbar

        protected override void OnViewButtonClicked(ViewOption view)
        {
            // Clicking the view already shown does nothing. Before StartUp there is no model to
            // show, so the choice is ignored and not stored.
            if (view == m_currentView || m_gridDataModel == null)
                return;
            m_currentView = view;
            ShowView();
        }

        protected override void OnIncludeDependentsChanged(bool include)
        {
            // While SuppressToggleEvents is set, the toggle is ignored and the configuration stays
            // as it was.
            if (SuppressToggleEvents)
                return;
            SetOption(RelationshipOptions.IncludeDependents, include);
        }

        protected override void OnIncludeParentsChanged(bool include)
        {
            if (SuppressToggleEvents)
                return;
            SetOption(RelationshipOptions.IncludeParents, include);
        }

        protected override void OnSettingsButtonClicked()
        {
            // The dialog edits a separate configuration object, so Cancel leaves
            // m_relationshipConfig untouched; the visualization option is hidden, and the other
            // options follow this grid's enable flags.
            using (RelationshipSettingsDialog dlg = new RelationshipSettingsDialog(new RelationshipConfiguration(m_relationshipConfig)))
            {
                dlg.ShowVisualization(false);
                dlg.EnableIncludeAttachmentsOption(IsIncludeAttachmentsOptionEnabled);
                dlg.EnableIncludeLibraryFilesOption(IsIncludeLibraryFilesSettingEnabled);
                dlg.EnableIncludeRelatedDocsOption(IsIncludeRelatedDocsSettingEnabled);
                dlg.ShowIncludeParentsOptions(IsIncludeParentsButtonVisible);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // ChangeConfiguration compares the result with the current settings, so pressing
                // OK without changing anything does not gather again.
                ChangeConfiguration(dlg.RelationshipConfiguration);
            }
        }

        private void SetOption(RelationshipOptions option, bool on)
        {
            // A separate object is needed because ChangeConfiguration compares it with
            // m_relationshipConfig; changing the stored object itself would make that comparison
            // equal and skip the re-gathering. Example: with IncludeDependents|IncludeParents set,
            // turning IncludeParents off ANDs with its complement and leaves IncludeDependents;
            // turning it on again ORs the flag back in.
            RelationshipConfiguration config = new RelationshipConfiguration(m_relationshipConfig);
            config.RelationshipOptions = on ? (config.RelationshipOptions | option) : (config.RelationshipOptions & ~option);
            ChangeConfiguration(config);
        }

        private void ChangeConfiguration(RelationshipConfiguration config)
        {
            // A null or equal configuration is ignored, so neither the event nor a gathering
            // happens.
            if (config == null || config.Equals(m_relationshipConfig))
                return;
            m_relationshipConfig = config;
            // Listeners hear of the change before gathering starts. Before StartUp there is no
            // gatherer, so only the stored settings change and StartUp later gathers with them.
            if (RelationshipOptionsChangedEvent != null)
                RelationshipOptionsChangedEvent(this, EventArgs.Empty);
            if (m_gatherer != null)
                RefreshData();
        }

        #endregion

        #region Gathering and views

        private IEnumerable<RelationshipGridColumn> AllColumns()
        {
            // Distinct removes a column object that is listed for more than one view.
            return m_columns.FolderViewColumns.Concat(m_columns.ListViewColumns).Concat(m_columns.DesignViewColumns).Distinct();
        }

        /// <summary>
        /// Gathers again with the current settings, keeps the check states of files that stay,
        /// reports the files gained and lost, and rebuilds the view.
        /// </summary>
        private void RefreshData()
        {
            if (UpdateViewStarted != null)
                UpdateViewStarted(this, EventArgs.Empty);
            // The wait cursor covers the gathering and the view build, and the finally block
            // restores the old cursor even if either of them throws.
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                m_gatherer.GatherRelationships(m_relationshipConfig);

                GridDataModel oldModel = m_gridDataModel;
                // The new model looks up each entity's tag in oldModel to keep its check state, so
                // the old model must still be at hand here.
                m_gridDataModel = new GridDataModel(m_gatherer, m_lookAndFeelCustomizer, oldModel);

                List<IEntity> newEntities = m_gridDataModel.Entities;
                // Both lists come from comparing old and new entity lists. Example: shown {A, B}
                // and gathered {B, C} give added {C} and removed {A}.
                List<IEntity> added = newEntities.Where(e => !m_shownEntities.Contains(e)).ToList();
                List<IEntity> removed = m_shownEntities.Where(e => !newEntities.Contains(e)).ToList();
                // The new model and entity list are in place before EntityCollectionChanged fires,
                // so a handler that reads CheckedEntities sees the new files.
                m_shownEntities = newEntities;

                // The toolbar buttons are set from the configuration that was actually gathered.
                SetIncludeButtons((m_relationshipConfig.RelationshipOptions & RelationshipOptions.IncludeDependents) != 0,
                    (m_relationshipConfig.RelationshipOptions & RelationshipOptions.IncludeParents) != 0);

                if (EntityCollectionChanged != null && (added.Count > 0 || removed.Count > 0))
                    EntityCollectionChanged(this, new EntityCollectionChangedEventArgs(added, removed));

                // The view is rebuilt last, after listeners have been told about added and removed
                // entities.
                ShowView();
            }
            finally
            {
                Cursor.Current = oldCursor;
                if (UpdateViewCompleted != null)
                    UpdateViewCompleted(this, EventArgs.Empty);
            }
        }

        private void ShowView()
        {
            if (m_view != null)
            {
                // The old view is unhooked first so that nothing it raises while being cleared
                // reaches the grid. ViewControl is set to null before the old control is disposed,
                // so the host never holds a disposed control.
                m_view.EntityCheckStateChanged -= OnViewEntityCheckStateChanged;
                m_view.ClearView();
                Control old = m_view.ViewControl;
                ViewControl = null;
                if (old != null)
                    old.Dispose();
            }

            // Each view gets its own suffix on the saved-layout keys. For example, Context
            // "CustomizableDialogCheckIn" gives "CustomizableDialogCheckIn.ListView" or
            // "CustomizableDialogCheckIn.FolderView", so the two views keep separate widths and
            // column choices.
            string context = Context ?? "FileRelationshipGrid";
            Form parentForm = FindForm();
            if (m_currentView == ViewOption.ListView)
                m_view = new ListView(context + ".ListView", m_columns.ListViewColumns, m_lookAndFeelCustomizer, m_gridDataModel, PrimaryColumnWidth,
                    BindDesignVisualizationFilesToParent, parentForm, m_propertyProvider);
            else
                m_view = new FolderTreeView(context + ".FolderView", m_columns.FolderViewColumns, m_lookAndFeelCustomizer, m_gridDataModel, PrimaryColumnWidth,
                    BindDesignVisualizationFilesToParent, parentForm, m_propertyProvider);

            // The new view is configured, hooked up and placed in the grid before BuildView fills
            // it; property values are loaded only when a provider was given.
            m_view.ShowContextMenu = ShowElementsContextMenu;
            m_view.EntityCheckStateChanged += OnViewEntityCheckStateChanged;
            SetViewButtons(m_currentView);
            ViewControl = m_view.ViewControl;
            m_view.BuildView();
            if (m_propertyProvider != null)
                m_view.LoadPropertyValues();
            UpdateStatusInfo();
        }

        private void OnViewEntityCheckStateChanged(object sender, EntityCheckStateChangedEventArgs e)
        {
            // The status text is refreshed before listeners run, so they see the new counts.
            UpdateStatusInfo();
            if (EntityCheckStateChanged != null)
                EntityCheckStateChanged(this, e);
        }

        private void UpdateStatusInfo()
        {
            if (m_gridDataModel == null)
                return;
            // Format argument 0 is the checked count and argument 1 is the number of gathered
            // entities, both from the model's entity list; tags that GetFileTag creates later are
            // not counted.
            StatusInfo = string.Format(Resource.FileRelationshipGrid_StatusInfo, m_gridDataModel.CheckedEntities.Count, m_gridDataModel.Entities.Count);
        }

        #endregion

        #region Tags

        /// <summary>
        /// What a row or node of a view stands for, with its check state.
        /// </summary>
        private abstract class TagObject
        {
            /// <summary>
            /// Setting the value may have no effect: a locked entity keeps its state, and a folder
            /// passes the value on to the files below it.
            /// </summary>
            public abstract bool IsChecked { get; set; }

            /// <summary>
            /// A locked row keeps its check state.
            /// </summary>
            public virtual bool IsLocked
            {
                get { return false; }
            }
        }

        /// <summary>
        /// A file (or other entity) row: one tag per entity, shared by every view, so the check
        /// state survives a change of view.
        /// </summary>
        private class EntityTag : TagObject
        {
            private bool m_isChecked;
            private readonly bool m_isLocked;

            /// <summary>
            /// When isLocked is true, the check state set here is final, because the IsChecked
            /// setter then leaves it unchanged.
            /// </summary>
            public EntityTag(IEntity entity, bool isChecked, bool isLocked)
            {
                Entity = entity;
                m_isChecked = isChecked;
                m_isLocked = isLocked;
            }

            public IEntity Entity { get; private set; }

            public override bool IsChecked
            {
                get { return m_isChecked; }
                set
                {
                    // Writes to a locked tag are dropped without notice, so a caller that needs to
                    // know whether anything changed checks IsLocked first, as SetEntityState does.
                    if (!m_isLocked)
                        m_isChecked = value;
                }
            }

            public override bool IsLocked
            {
                get { return m_isLocked; }
            }

            public override string ToString()
            {
                return Entity != null ? Entity.EntityName : string.Empty;
            }
        }

        /// <summary>
        /// A folder node: checked when every file below it is checked; checking it checks them.
        /// </summary>
        private class FolderTag : TagObject
        {
            private readonly GridDataModel m_model;

            public FolderTag(VaultHierarchyTreeNode node, GridDataModel model)
            {
                Node = node;
                m_model = model;
            }

            public VaultHierarchyTreeNode Node { get; private set; }

            private IEnumerable<EntityTag> FileTags
            {
                // Read afresh each time, so a folder's state always reflects the current file
                // tags; GetFileTagsBelow walks nested folders as well.
                get { return m_model.GetFileTagsBelow(Node); }
            }

            public override bool IsChecked
            {
                get
                {
                    // A folder with no files below it reads as unchecked, because any stays false.
                    // Example: files checked, checked, unchecked return false at the third file;
                    // three checked files return true.
                    bool any = false;
                    foreach (EntityTag tag in FileTags)
                    {
                        any = true;
                        if (!tag.IsChecked)
                            return false;
                    }
                    return any;
                }
                set
                {
                    // Each file tag applies its own lock, so locked files keep their state and the
                    // folder can stay partly checked after being set.
                    foreach (EntityTag tag in FileTags)
                        tag.IsChecked = value;
                }
            }

            /// <summary>
            /// Some but not all files below are checked.
            /// </summary>
            public bool IsPartiallyChecked
            {
                get
                {
                    // Stops at the first pair of differing states. Example: checked then unchecked
                    // returns true after two files; all checked, all unchecked or no files return
                    // false.
                    bool hasChecked = false, hasUnchecked = false;
                    foreach (EntityTag tag in FileTags)
                    {
                        if (tag.IsChecked) hasChecked = true; else hasUnchecked = true;
                        if (hasChecked && hasUnchecked)
                            return true;
                    }
                    return false;
                }
            }

            public override bool IsLocked
            {
                // All is true for an empty sequence, so a folder with no files below it counts as
                // locked.
                get { return FileTags.All(t => t.IsLocked); }
            }
        }

        #endregion

        #region GridDataModel

        /// <summary>
        /// The gathered files as the views show them: a flat list and a folder tree of
        /// VaultHierarchyTreeNode, and one EntityTag per entity.
        /// </summary>
        private class GridDataModel
        {
            /// <summary>
            /// One tag per entity. Entities, CheckedEntities and Tags cover only entities from the
            /// list data, while GetFileTag may add further keys here.
            /// </summary>
            private readonly Dictionary<IEntity, EntityTag> m_tags = new Dictionary<IEntity, EntityTag>();
            private readonly List<VaultHierarchyTreeNode> m_listViewData;
            private readonly VaultHierarchyTreeNode m_folderViewData;
            /// <summary>
            /// Entities in gathering order, each listed once; this order drives Entities,
            /// CheckedEntities and Tags.
            /// </summary>
            private readonly List<IEntity> m_entities = new List<IEntity>();

            /// <summary>
            /// Entities that were in previousModel keep their check state.
            /// </summary>
            public GridDataModel(IEntityRelationshipGatherer gatherer, IEntityLookAndFeelCustomizer lookAndFeel, GridDataModel previousModel)
            {
                // The composer builds both shapes from the gatherer's current result, so the
                // gatherer must already have gathered, as RefreshData ensures.
                ViewModel.FileViewDataComposer composer = new ViewModel.FileViewDataComposer(gatherer);
                m_folderViewData = composer.GetFolderViewData();
                m_listViewData = composer.GetListViewData();

                foreach (VaultHierarchyTreeNode node in m_listViewData)
                {
                    IEntity entity = node.Entity;
                    // An entity that appears in more than one list node gets a single tag, and its
                    // first occurrence sets its position in m_entities.
                    if (m_tags.ContainsKey(entity))
                        continue;

                    EntityTag previous = previousModel != null ? previousModel.FindTag(entity) : null;
                    // The lock is always taken from the customizer as it stands now. The check
                    // state comes from the previous model when the entity was already shown;
                    // otherwise it is the customizer's initial state, or checked when there is no
                    // customizer.
                    bool locked = lookAndFeel != null && lookAndFeel.IsCheckStateLocked(entity);
                    bool isChecked = previous != null ? previous.IsChecked : (lookAndFeel == null || lookAndFeel.GetInitialCheckState(entity));
                    m_tags[entity] = new EntityTag(entity, isChecked, locked);
                    m_entities.Add(entity);
                }
            }

            public List<VaultHierarchyTreeNode> ListViewData
            {
                get { return m_listViewData; }
            }

            public VaultHierarchyTreeNode FolderViewData
            {
                get { return m_folderViewData; }
            }

            public List<IEntity> Entities
            {
                // Returns a new list on each call, so RefreshData can keep it as m_shownEntities.
                get { return new List<IEntity>(m_entities); }
            }

            public List<IEntity> CheckedEntities
            {
                // Keeps gathering order; every entity in m_entities has a tag, so the dictionary
                // lookup cannot miss.
                get { return m_entities.Where(e => m_tags[e].IsChecked).ToList(); }
            }

            public IEnumerable<EntityTag> Tags
            {
                // Evaluated lazily: each enumeration reads the current tags in gathering order.
                get { return m_entities.Select(e => m_tags[e]); }
            }

            private EntityTag FindTag(IEntity entity)
            {
                EntityTag tag;
                return m_tags.TryGetValue(entity, out tag) ? tag : null;
            }

            /// <summary>
            /// The entity's tag; a new unchecked one for an entity that was not gathered.
            /// </summary>
            public EntityTag GetFileTag(IEntity entity)
            {
                EntityTag tag = FindTag(entity);
                if (tag == null)
                {
                    // An entity that was not gathered gets an unchecked, unlocked tag. The tag is
                    // stored so later calls return the same object, but the entity is not added to
                    // m_entities, so it never appears in Entities, CheckedEntities or Tags.
                    tag = new EntityTag(entity, false, false);
                    m_tags[entity] = tag;
                }
                return tag;
            }

            public IEnumerable<EntityTag> GetFileTagsBelow(VaultHierarchyTreeNode node)
            {
                // Walks the subtree depth first and lazily; folder nodes contribute only through
                // their descendants, and file nodes without an entity are skipped.
                foreach (VaultHierarchyTreeNode child in node.Children)
                {
                    if (child.IsFolder)
                    {
                        foreach (EntityTag tag in GetFileTagsBelow(child))
                            yield return tag;
                    }
                    else if (child.Entity != null)
                    {
                        yield return GetFileTag(child.Entity);
                    }
                }
            }
        }

        #endregion

        #region BaseView

        /// <summary>
        /// What the list and tree views share: the extra columns, the look and feel, the tags,
        /// the icons, the column menu and the check-state event.
        /// </summary>
        private abstract class BaseView
        {
            #region Images

            /// <summary>
            /// The icons the views draw: file type icons, check box states, warning.
            /// </summary>
            public static class ImageUtils
            {
                /// <summary>
                /// Both lists are created on first use and then shared by every view.
                /// </summary>
                private static ImageInfoList s_fileImageInfoList;
                private static ImageList s_stateImageList;

                // Indexes in StateImageList.
                private const int Unchecked = 0;
                private const int Checked = 1;
                private const int UncheckedLocked = 2;
                private const int CheckedLocked = 3;
                /// <summary>
                /// Partial is the fifth image, after the two plain and two locked states; it marks
                /// a partly checked folder.
                /// </summary>
                private const int Partial = 4;

                public static ImageInfoList FileImageInfoList
                {
                    get
                    {
                        if (s_fileImageInfoList == null)
                            s_fileImageInfoList = new ImageInfoList(false);
                        return s_fileImageInfoList;
                    }
                }

                public static ImageList StateImageList
                {
                    get
                    {
                        if (s_stateImageList == null)
                        {
                            // Images are added in the order of the index constants above, because
                            // the index methods return positions in this list.
                            s_stateImageList = new ImageList();
                            s_stateImageList.ColorDepth = ColorDepth.Depth32Bit;
                            s_stateImageList.ImageSize = new Size(16, 16);
                            s_stateImageList.Images.Add(Resource.CheckBox_Unchecked_16);
                            s_stateImageList.Images.Add(Resource.CheckBox_Checked_16);
                            s_stateImageList.Images.Add(Resource.CheckBox_UncheckedDisabled_16);
                            s_stateImageList.Images.Add(Resource.CheckBox_CheckedDisabled_16);
                            s_stateImageList.Images.Add(Resource.CheckBox_CheckedDisabled_16);
                        }
                        return s_stateImageList;
                    }
                }

                public static Image WarningImage
                {
                    get { return FrameworkImages.GetImage(FrameworkImages.ImageIds16.Alert16x16); }
                }

                private static Image s_blankImage;

                public static Image BlankImage
                {
                    // A blank 16 by 16 bitmap, created on first use and then reused.
                    get { return s_blankImage ?? (s_blankImage = new Bitmap(16, 16)); }
                }

                /// <summary>
                /// Locked tags map to the locked images. A null tag gives -1, which
                /// GetFileStateImage turns into no image.
                /// </summary>
                public static int GetFileStateImageIndex(EntityTag tag)
                {
                    if (tag == null)
                        return -1;
                    if (tag.IsLocked)
                        return tag.IsChecked ? CheckedLocked : UncheckedLocked;
                    return tag.IsChecked ? Checked : Unchecked;
                }

                /// <summary>
                /// Partial takes precedence over the checked state, and folder locks are not shown.
                /// Example: two of three files checked gives Partial, all three gives Checked, and
                /// none gives Unchecked.
                /// </summary>
                public static int GetFolderStateImageIndex(FolderTag tag)
                {
                    if (tag == null)
                        return -1;
                    if (tag.IsPartiallyChecked)
                        return Partial;
                    return tag.IsChecked ? Checked : Unchecked;
                }

                public static Image GetFileStateImage(EntityTag tag)
                {
                    int index = GetFileStateImageIndex(tag);
                    return index < 0 ? null : StateImageList.Images[index];
                }

                public static int GetImageIndex(ImageInfo imageInfo)
                {
                    return imageInfo == null ? -1 : FileImageInfoList.GetImageIndex(imageInfo);
                }

                /// <summary>
                /// Icons are keyed by the lower-cased extension, so "Part.IPT" and "part.ipt" share
                /// one entry keyed ".ipt"; the image comes from the image manager's stock16x16 set.
                /// </summary>
                public static int GetFileImageIndex(EntityTag tag)
                {
                    if (tag == null || tag.Entity == null)
                        return -1;
                    string name = tag.Entity.EntityName ?? string.Empty;
                    string extension = System.IO.Path.GetExtension(name).ToLowerInvariant();
                    return GetImageIndex(new ImageInfo(extension, ExplorerApp.ImageManager.FindExtensionImage("stock16x16", name)));
                }

                public static int GetFolderImageIndex(FolderTag tag)
                {
                    // Every folder uses the same key and image, so the tag is not consulted.
                    return GetImageIndex(new ImageInfo("$folder", Resource.FolderView_16));
                }

                /// <summary>
                /// The image's rectangle centred in bounds, shrunk to fit.
                /// </summary>
                public static Rectangle GetImageBound(Rectangle bounds, Size imageSize)
                {
                    // Example: bounds at (10, 20) sized 30 by 12 and a 16 by 16 image give width
                    // 16 and height 12, with x = 10 + (30 - 16) / 2 = 17 and y = 20, so the result
                    // is (17, 20, 16, 12).
                    int width = Math.Min(imageSize.Width, bounds.Width);
                    int height = Math.Min(imageSize.Height, bounds.Height);
                    return new Rectangle(bounds.Left + (bounds.Width - width) / 2, bounds.Top + (bounds.Height - height) / 2, width, height);
                }

                /// <summary>
                /// Where an image goes in a group row: right after the group text, centred on it.
                /// </summary>
                public static Point GetImagePosition(Graphics graphics, Font font, string text, Rectangle buttonBounds, Size imageSize)
                {
                    // Example: button right edge 20, top 5 and height 20, text 50.3 wide and an
                    // image 16 high give x = 20 + 4 + 51 + 4 = 79 and y = 5 + (20 - 16) / 2 = 7.
                    SizeF textSize = graphics.MeasureString(text ?? string.Empty, font);
                    int x = buttonBounds.Right + 4 + (int)Math.Ceiling(textSize.Width) + 4;
                    int y = buttonBounds.Top + (buttonBounds.Height - imageSize.Height) / 2;
                    return new Point(x, y);
                }
            }

            #endregion

            #region Fields

            protected readonly string m_baseContext;
            /// <summary>
            /// Extra column definitions for this view, in display order; the tree views pair them
            /// by position with the columns they create.
            /// </summary>
            protected readonly List<RelationshipGridColumn> m_extraColumns;
            protected readonly IEntityLookAndFeelCustomizer m_lookAndFeelCustomizer;
            protected readonly GridDataModel m_gridDataModel;
            private readonly bool m_bindDesignVisualizationFilesToParent;

            protected DevExpress.Utils.ToolTipController m_toolTipController = new DevExpress.Utils.ToolTipController();
            protected ImageInfoList m_imageInfoList = new ImageInfoList(false);

            /// <summary>
            /// Type icons of the shown entities, filled by PreLoadIcons.
            /// </summary>
            protected Dictionary<IEntity, ImageInfo> m_entityIconCache = new Dictionary<IEntity, ImageInfo>();

            /// <summary>
            /// Whether each checked entity has a warning, by entity iteration id.
            /// </summary>
            protected Dictionary<long, bool> m_entityErrorStatus = new Dictionary<long, bool>();

            protected BarAndDockingController m_controller;
            protected BarManager m_barManager;

            protected ContextMenuStrip m_columnContextMenuStrip;
            protected ToolStripMenuItem m_sortAscendMenuItem;
            protected ToolStripMenuItem m_sortDescendMenuItem;
            protected ToolStripMenuItem m_showGridLineMenuItem;

            #endregion

            public event EntityCheckStateChangedDelegate EntityCheckStateChanged;

            protected BaseView(string baseContext, List<RelationshipGridColumn> columns, IEntityLookAndFeelCustomizer lookAndFeelCustomizer, GridDataModel gridDataModel, bool bindDesignVisualizationFilesToParent)
            {
                m_baseContext = baseContext;
                // Null columns become an empty list so the views can loop over them without
                // checks.
                m_extraColumns = columns ?? new List<RelationshipGridColumn>();
                m_lookAndFeelCustomizer = lookAndFeelCustomizer;
                m_gridDataModel = gridDataModel;
                m_bindDesignVisualizationFilesToParent = bindDesignVisualizationFilesToParent;
                // Context menus start enabled; ShowView then sets the value from the grid's
                // ShowElementsContextMenu.
                ShowContextMenu = true;

                // The column-header menu holds sort ascending, sort descending, a separator and
                // the grid-line toggle.
                m_sortAscendMenuItem = new ToolStripMenuItem(Resource.FileRelationshipGrid_ContextMenu_SortAscend);
                m_sortDescendMenuItem = new ToolStripMenuItem(Resource.FileRelationshipGrid_ContextMenu_SortDescend);
                m_showGridLineMenuItem = new ToolStripMenuItem(Resource.FileRelationshipGrid_ContextMenu_ShowGridLines);
                m_columnContextMenuStrip = new ContextMenuStrip();
                m_columnContextMenuStrip.Items.AddRange(new ToolStripItem[] { m_sortAscendMenuItem, m_sortDescendMenuItem, new ToolStripSeparator(), m_showGridLineMenuItem });
            }

            #region Members the views share

            /// <summary>
            /// The control that shows the view.
            /// </summary>
            public abstract Control ViewControl { get; }

            public bool ShowContextMenu { get; set; }

            protected bool BindDesignVisualizationFilesToParent
            {
                get { return m_bindDesignVisualizationFilesToParent; }
            }

            /// <summary>
            /// The entity of the focused row or node; null when none is focused.
            /// </summary>
            public abstract IEntity FocusedEntity { get; }

            protected static string EmptyGridMessage
            {
                get { return Resource.emptyGridMessage; }
            }

            protected static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService ApplicationPreferences
            {
                get { return Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences; }
            }

            public abstract void BuildView();

            public abstract void ClearView();

            /// <summary>
            /// Fills the property columns from the property provider.
            /// </summary>
            public abstract void LoadPropertyValues();

            protected void RaiseEntityCheckStateChangedEvent(Dictionary<long, bool> changedStates)
            {
                // A null or empty change set raises nothing, so a click that changed no file, such
                // as one on locked files, stays silent.
                if (changedStates == null || changedStates.Count == 0)
                    return;
                if (EntityCheckStateChanged != null)
                    EntityCheckStateChanged(this, new EntityCheckStateChangedEventArgs(changedStates));
            }

            /// <summary>
            /// Whether dwfName is the visualization file of parentName: "a.ipt" binds "a.dwf",
            /// "a.ipt.dwf" and the same with .dwfx.
            /// </summary>
            protected static bool FilesAreBound(string parentName, string dwfName)
            {
                // Compares the DWF name without its last extension against the parent name both
                // with and without its extension, ignoring case. Example: "A.ipt.DWFX" gives
                // "A.ipt", which matches "a.ipt"; "a.dwf" gives "a", which matches "a.ipt" without
                // ".ipt". The extension of dwfName is not checked here.
                if (string.IsNullOrEmpty(parentName) || string.IsNullOrEmpty(dwfName))
                    return false;
                string dwfBase = System.IO.Path.GetFileNameWithoutExtension(dwfName);
                return string.Equals(dwfBase, parentName, StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(dwfBase, System.IO.Path.GetFileNameWithoutExtension(parentName), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Puts the type icon of each entity into the icon cache.
            /// </summary>
            protected void PreLoadIcons(List<IEntity> entities)
            {
                // Without the service nothing is cached. Null entities and entities already cached
                // are skipped, so a repeated call for the same entities does no extra lookups.
                Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService converter = CommonApp.Instance.Services.Get<Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService>();
                foreach (IEntity entity in entities)
                {
                    if (entity == null || m_entityIconCache.ContainsKey(entity))
                        continue;
                    try
                    {
                        IExplorerObject explorerObject = converter != null ? converter.GetExplorerObject(entity) : null;
                        ImageInfo image = explorerObject != null ? explorerObject.GetImage() : null;
                        // An entity whose object gives no image, or whose lookup throws, is left
                        // out of the cache.
                        if (image != null)
                            m_entityIconCache[entity] = image;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// Restores the column widths saved for this view's context.
            /// </summary>
            protected void LoadGridState(IEnumerable<KeyValuePair<string, Action<int>>> widthSetters)
            {
                foreach (KeyValuePair<string, Action<int>> setter in widthSetters)
                {
                    // The default of -1 stands for no saved value, so only positive widths are
                    // applied. The key is the column's field name plus ".Width" under this view's
                    // context, the same key SaveColumnWidth writes.
                    int width = ApplicationPreferences.Get(m_baseContext, setter.Key + ".Width", -1);
                    if (width > 0)
                        setter.Value(width);
                }
            }

            protected void SaveColumnWidth(string fieldName, int width)
            {
                ApplicationPreferences.Set(m_baseContext, fieldName + ".Width", width);
            }

            #endregion
        }

        #endregion

        #region ListView

        private partial class ListView : BaseView
        {
            private GridControl m_gridControl;
            private GridView m_gridView;
            private DataTable m_gridDataSource;
            private RelationshipGridCustomizer customizer;

            private PopupMenu m_listViewPopupMenu;
            private PopupMenu m_backgroundPopupMenu;
            private BarButtonItem m_gridCheckMenuItem;
            private BarButtonItem m_gridUncheckMenuItem;
            private BarButtonItem m_gridSelectAllMenuItem;
            private BarButtonItem m_gridCheckAllMenuItem;
            private BarButtonItem m_gridUncheckAllMenuItem;

            /// <summary>
            /// Set while rows are (re)loaded so the row filter shows every row; LoadPropertyValues
            /// clears it.
            /// </summary>
            private bool isHidden;

            /// <summary>
            /// The grid and context menu are created before the customizer, because the
            /// customizer's constructor reads the current visible positions of the fixed columns
            /// from the grid's main view.
            /// </summary>
            public ListView(string baseContext, List<RelationshipGridColumn> columns, IEntityLookAndFeelCustomizer lookAndFeelCustomizer, GridDataModel gridDataModel, int primaryColumnWidth, bool bindDesignVisualizationFilesToParent, Form parentForm, PropertyProvider propertyProvider)
                : base(baseContext, columns, lookAndFeelCustomizer, gridDataModel, bindDesignVisualizationFilesToParent)
            {
                InitializeListView(primaryColumnWidth);
                InitializeContextMenu(parentForm);

                // Theming is applied to both the grid and the bar controller, and only when the
                // customizer reports IsThemed.
                if (lookAndFeelCustomizer != null && lookAndFeelCustomizer.IsThemed)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyTheme(m_gridControl);
                    Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToLookAndFeel(m_controller);
                }

                // The three icon columns and the file name column are the fixed columns; the
                // customizer keeps them in front of the property columns.
                customizer = new RelationshipGridCustomizer(m_gridControl, baseContext,
                    new[] { WarningIconColumnName, StateImageColumnName, SelectImageColumnName, FileNameColumnName });
                customizer.VisibleColumnsChanged += customizer_VisibleColumnsChanged;
                customizer.SetContext(propertyProvider, baseContext, true);
                // With useDefaults, SetContext fills an empty saved state with the default columns
                // before Apply lays the columns out.
                customizer.Apply();
            }

            public override Control ViewControl
            {
                get { return m_gridControl; }
            }

            public override IEntity FocusedEntity
            {
                get
                {
                    // A row without an EntityTag in the tag column gives null.
                    DataRow row = m_gridView.GetDataRow(m_gridView.FocusedRowHandle);
                    EntityTag tag = row != null ? row[TagColumnName] as EntityTag : null;
                    return tag != null ? tag.Entity : null;
                }
            }

            /// <summary>
            /// Restores saved widths of the extra columns.
            /// </summary>
            private void LoadGridState()
            {
                List<KeyValuePair<string, Action<int>>> setters = new List<KeyValuePair<string, Action<int>>>();
                foreach (DevExpress.XtraGrid.Columns.GridColumn column in m_gridView.Columns)
                {
                    DevExpress.XtraGrid.Columns.GridColumn c = column;
                    // Fixed-width columns keep their width. Each lambda captures its own variable
                    // c, so every setter changes the right column.
                    if (!c.OptionsColumn.FixedWidth)
                        setters.Add(new KeyValuePair<string, Action<int>>(c.FieldName, w => c.Width = w));
                }
                LoadGridState(setters);
            }
        }

        #endregion

        #region RelationshipGridCustomizer

        /// <summary>
        /// Keeps the property columns of the list view in step with its grid state, like
        /// RelationshipTreeDevExpressCustomizer does for the trees. The icon, file name and tag
        /// columns are fixed; FixedColumnsVisibleIndexes says where each of them shows (-1 hidden).
        /// </summary>
        private class RelationshipGridCustomizer : GridDevExpressCustomizer
        {
            public class FixedColumnIndex
            {
                public FixedColumnIndex(string fieldName, int visibleIndex)
                {
                    FieldName = fieldName;
                    VisibleIndex = visibleIndex;
                }

                public string FieldName { get; private set; }

                public int VisibleIndex { get; set; }
            }

            private readonly GridControl m_grid;
            private readonly List<FixedColumnIndex> m_fixedColumns = new List<FixedColumnIndex>();

            public RelationshipGridCustomizer(GridControl gridControl, string contextName, IEnumerable<string> fixedFields)
                : base(gridControl, contextName)
            {
                m_grid = gridControl;
                GridView view = gridControl.MainView as GridView;
                foreach (string field in fixedFields)
                {
                    DevExpress.XtraGrid.Columns.GridColumn column = view != null ? view.Columns.ColumnByFieldName(field) : null;
                    // Fixed columns that are missing or hidden at this point are recorded as -1,
                    // and Apply then leaves them as they are.
                    m_fixedColumns.Add(new FixedColumnIndex(field, column != null && column.Visible ? column.VisibleIndex : -1));
                }
            }

            public List<FixedColumnIndex> FixedColumnsVisibleIndexes
            {
                get { return m_fixedColumns; }
            }

            public void SetContext(PropertyProvider propertyProvider, string contextName, bool useDefaults)
            {
                PropertyProvider = propertyProvider;
                if (contextName != null)
                    Context = contextName;
                // The default columns are copied only when the saved state has no columns, so a
                // saved layout always takes precedence.
                if (useDefaults && State.Columns.Count == 0)
                {
                    foreach (GridState.GridColumnData column in State.DefaultColumns)
                        State.Columns.Add(column);
                }
            }

            /// <summary>
            /// Shows the state's visible properties after the fixed columns and hides the rest.
            /// </summary>
            public void Apply()
            {
                GridView view = m_grid.MainView as GridView;
                if (view == null)
                    return;

                HashSet<string> fixedFields = new HashSet<string>(m_fixedColumns.Select(f => f.FieldName));
                int nextIndex = 0;
                // Visible fixed columns are packed to the front in their recorded order. Example:
                // recorded WarningIcon 0, StateImage 1, SelectImage -1 and FileName 3 give
                // WarningIcon 0, StateImage 1 and FileName 2, and SelectImage is left as it is.
                foreach (FixedColumnIndex fixedColumn in m_fixedColumns.Where(f => f.VisibleIndex >= 0).OrderBy(f => f.VisibleIndex))
                {
                    DevExpress.XtraGrid.Columns.GridColumn column = view.Columns.ColumnByFieldName(fixedColumn.FieldName);
                    if (column != null)
                    {
                        column.Visible = true;
                        column.VisibleIndex = nextIndex++;
                    }
                }

                // Wanted property columns are those with a state index other than -1 and a
                // property key, ordered by that index.
                List<GridState.GridColumnData> wanted = State.Columns.Where(c => c.Index != -1 && !string.IsNullOrEmpty(c.PropertyKey)).OrderBy(c => c.Index).ToList();
                foreach (DevExpress.XtraGrid.Columns.GridColumn column in view.Columns)
                {
                    // A column is hidden only when it is not fixed, is not the tag column, has no
                    // Tag object and is not wanted.
                    if (!fixedFields.Contains(column.FieldName) && column.FieldName != TagColumnName && column.Tag == null &&
                        !wanted.Any(w => w.PropertyKey == column.FieldName))
                        column.Visible = false;
                }
                foreach (GridState.GridColumnData data in wanted)
                {
                    DevExpress.XtraGrid.Columns.GridColumn column = view.Columns.ColumnByFieldName(data.PropertyKey);
                    if (column == null)
                    {
                        // A missing property column is added as read-only and captioned with the
                        // provider's display name for the key, or with the key itself when there
                        // is no definition.
                        column = view.Columns.AddField(data.PropertyKey);
                        var definitions = PropertyProvider != null ? PropertyProvider.Definitions : null;
                        column.Caption = definitions != null && definitions.ContainsKey(data.PropertyKey) ? definitions[data.PropertyKey].DisplayName : data.PropertyKey;
                        column.OptionsColumn.AllowEdit = false;
                    }
                    if (data.Width > 0)
                        column.Width = data.Width;
                    column.Visible = true;
                    // Wanted columns follow the fixed ones. Example: with three fixed columns
                    // placed and wanted indexes 5 and 2, the column with index 2 goes to position
                    // 3 and the one with index 5 to position 4.
                    column.VisibleIndex = nextIndex++;
                }
            }
        }

        #endregion

        #region TreeListView

        private abstract partial class TreeListView : BaseView
        {
            protected TreeList m_treeList;
            private RelationshipTreeDevExpressCustomizer customizer;
            /// <summary>
            /// Tree columns created for m_extraColumns and matched by position; AddNode and
            /// RefreshFocusedEntity stop at the end of the shorter of the two.
            /// </summary>
            private TreeListColumn[] m_extraTreeListColumns = new TreeListColumn[0];

            private PopupMenu m_folderContextMenuStrip;
            private PopupMenu m_compositeFileContextMenuStrip;
            private PopupMenu m_singleFileContextMenuStrip;
            private PopupMenu m_backgroundContextMenuStrip;
            private BarButtonItem m_treeListCheckMenuItem;
            private BarButtonItem m_treeListUncheckMenuItem;
            private BarButtonItem m_treeListCheckAllMenuItem;
            private BarButtonItem m_treeListUncheckAllMenuItem;
            private BarButtonItem m_treeListExpandAllMenuItem;
            private BarButtonItem m_treeListCollapseAllMenuItem;

            /// <summary>
            /// Expand All stops making nodes once this many were made.
            /// </summary>
            private int m_expandAllNodeThreshold;
            /// <summary>
            /// Counts the nodes made since the last ClearView or Expand All; m_bInExpandAll is true
            /// only while Expand All runs.
            /// </summary>
            private int m_expandAllNodeCount;
            private bool m_bInExpandAll;

            public override Control ViewControl
            {
                get { return m_treeList; }
            }

            public override IEntity FocusedEntity
            {
                get
                {
                    EntityTag tag = m_treeList.FocusedNode != null ? m_treeList.FocusedNode.Tag as EntityTag : null;
                    return tag != null ? tag.Entity : null;
                }
            }

            /// <summary>
            /// Makes the child nodes of node; called when a node is first expanded.
            /// </summary>
            protected abstract void CreateChildNodes(TreeListNode node);

            /// <summary>
            /// A node for tag under parent (the root when null), with its file name and extra
            /// column values, remembered by entity.
            /// </summary>
            protected TreeListNode AddNode(TreeListNode parent, string name, TagObject tag, bool hasChildren)
            {
                // Value 0 is the name shown in the first column, and value i+1 is extra column i's
                // value for the entity. Folder nodes get null for all extra values.
                object[] values = new object[1 + m_extraTreeListColumns.Length];
                values[0] = name;
                EntityTag entityTag = tag as EntityTag;
                for (int i = 0; i < m_extraColumns.Count && i < m_extraTreeListColumns.Length; i++)
                    values[i + 1] = entityTag != null ? m_extraColumns[i].GetColumnValue(entityTag.Entity) : null;

                TreeListNode node = m_treeList.AppendNode(values, parent);
                node.Tag = tag;
                // HasChildren shows an expand button before any child node exists, so children can
                // be made when the node is first expanded.
                node.HasChildren = hasChildren;
                m_expandAllNodeCount++;

                // Nodes are indexed by EntityIterationId. One entity can have several nodes, so
                // each id maps to a list.
                if (entityTag != null && entityTag.Entity != null)
                {
                    List<TreeListNode> nodes;
                    if (!m_entityIdToNodes.TryGetValue(entityTag.Entity.EntityIterationId, out nodes))
                        m_entityIdToNodes[entityTag.Entity.EntityIterationId] = nodes = new List<TreeListNode>();
                    nodes.Add(node);
                }
                return node;
            }

            public override void ClearView()
            {
                // Nodes, the id index and the node count are reset together between BeginUpdate
                // and EndUpdate, so they stay consistent and the tree redraws once.
                m_treeList.BeginUpdate();
                m_treeList.Nodes.Clear();
                m_entityIdToNodes.Clear();
                m_expandAllNodeCount = 0;
                m_treeList.EndUpdate();
            }

            private TreeListColumn[] CreateTreeListColumns(List<RelationshipGridColumn> extraColumnDefs, int nextVisibleIndex)
            {
                List<TreeListColumn> columns = new List<TreeListColumn>();
                foreach (RelationshipGridColumn columnDef in extraColumnDefs)
                {
                    TreeListColumn column = new TreeListColumn();
                    column.Caption = columnDef.Caption;
                    column.FieldName = columnDef.FieldName;
                    column.Width = columnDef.Width;
                    column.MinWidth = columnDef.MinWidth;
                    column.ColumnEdit = columnDef.ColumnEditor;
                    // Visible indexes run on from nextVisibleIndex in the order of the
                    // definitions. Example: nextVisibleIndex 1 with three definitions gives 1, 2
                    // and 3.
                    column.VisibleIndex = nextVisibleIndex++;
                    column.Visible = true;
                    // The definition stays on the column's Tag.
                    column.Tag = columnDef;
                    if (columnDef.ColumnHeaderImage != null)
                    {
                        m_treeListColumnsImageList.Images.Add(columnDef.ColumnHeaderImage);
                        // The header image is appended, so its index is the list's last position.
                        column.ImageIndex = m_treeListColumnsImageList.Images.Count - 1;
                    }
                    columns.Add(column);
                }
                return columns.ToArray();
            }

            private void LoadGridState()
            {
                List<KeyValuePair<string, Action<int>>> setters = new List<KeyValuePair<string, Action<int>>>();
                foreach (TreeListColumn column in m_treeList.Columns)
                {
                    TreeListColumn c = column;
                    // Every tree column, including the name column, gets a width setter; the list
                    // view's version skips fixed-width columns.
                    setters.Add(new KeyValuePair<string, Action<int>>(c.FieldName, w => c.Width = w));
                }
                LoadGridState(setters);
            }

            /// <summary>
            /// Sets node's check state, and its subtree's when recurse; a folder always passes the
            /// state to the files below. Visualization files follow their file when bound.
            /// </summary>
            private void ChangeNodeCheckState(TreeListNode node, bool recurse, bool newState)
            {
                if (node == null)
                    return;
                Dictionary<long, bool> changed = new Dictionary<long, bool>();
                m_treeList.BeginUpdate();
                try
                {
                    // A folder is always handled recursively, so its subfolder nodes are visited
                    // too; its files are set through the model even where no node was ever made
                    // for them.
                    SetNodeState(node, recurse || node.Tag is FolderTag, newState, changed);
                }
                finally
                {
                    m_treeList.EndUpdate();
                }
                // The refresh after EndUpdate redraws the state images, including those of folders
                // whose derived state changed.
                m_treeList.Refresh();
                RaiseEntityCheckStateChangedEvent(changed);
            }

            private void SetNodeState(TreeListNode node, bool recurse, bool newState, Dictionary<long, bool> changed)
            {
                EntityTag entityTag = node.Tag as EntityTag;
                FolderTag folderTag = node.Tag as FolderTag;
                if (entityTag != null)
                {
                    SetEntityState(entityTag, newState, changed);
                }
                else if (folderTag != null)
                {
                    // Folder tags hold no state of their own, so every file tag below the folder
                    // is set directly.
                    foreach (EntityTag tag in m_gridDataModel.GetFileTagsBelow(folderTag.Node))
                        SetEntityState(tag, newState, changed);
                }

                if (recurse)
                {
                    // Children not yet made are created first so the recursion reaches them; this
                    // also makes those nodes in the tree.
                    if (node.FirstNode == null && node.HasChildren)
                        CreateChildNodes(node);
                    foreach (TreeListNode child in node.Nodes)
                        SetNodeState(child, true, newState, changed);
                }
            }

            private void SetEntityState(EntityTag tag, bool newState, Dictionary<long, bool> changed)
            {
                // Locked tags and tags already in the target state are skipped, so changed lists
                // only real changes, even when a folder and its child nodes set the same file
                // twice.
                if (tag.IsLocked || tag.IsChecked == newState)
                    return;
                tag.IsChecked = newState;
                changed[tag.Entity.EntityIterationId] = newState;

                // With binding on, setting a file also sets every unlocked design visualization
                // whose name FilesAreBound matches. Example: checking "a.ipt" also checks "a.dwf"
                // and "a.ipt.dwf" when the customizer reports them as visualizations.
                if (BindDesignVisualizationFilesToParent && m_lookAndFeelCustomizer != null)
                {
                    foreach (EntityTag other in m_gridDataModel.Tags)
                    {
                        if (other != tag && !other.IsLocked && other.IsChecked != newState &&
                            m_lookAndFeelCustomizer.IsDesignVisualization(other.Entity) &&
                            FilesAreBound(tag.Entity.EntityName, other.Entity.EntityName))
                        {
                            other.IsChecked = newState;
                            changed[other.Entity.EntityIterationId] = newState;
                        }
                    }
                }
            }

            private void ChangeAllNodeCheckStates(TreeList treeList, bool newState)
            {
                Dictionary<long, bool> changed = new Dictionary<long, bool>();
                // Works on the model's tags rather than the nodes, so files in folders that were
                // never expanded change too.
                foreach (EntityTag tag in m_gridDataModel.Tags)
                    SetEntityState(tag, newState, changed);
                treeList.Refresh();
                RaiseEntityCheckStateChangedEvent(changed);
            }

            /// <summary>
            /// Re-reads the extra column values of the focused file after one of them changed.
            /// </summary>
            private void RefreshFocusedEntity()
            {
                TreeListNode node = m_treeList.FocusedNode;
                EntityTag tag = node != null ? node.Tag as EntityTag : null;
                // Folder nodes and the case where no node is focused are ignored.
                if (tag == null)
                    return;
                for (int i = 0; i < m_extraColumns.Count && i < m_extraTreeListColumns.Length; i++)
                    node[m_extraTreeListColumns[i]] = m_extraColumns[i].GetColumnValue(tag.Entity);
            }

            #region Context menus

            private PopupMenu GetFileContextMenu(TreeListNode node)
            {
                if (!ShowContextMenu)
                    return null;
                // The menus are filled on first use.
                FillContextMenus();
                TagObject tag = node.Tag as TagObject;
                // The clicked node is stored on the items' Tag; the click handlers read it to find
                // their target.
                m_treeListCheckMenuItem.Tag = node;
                m_treeListUncheckMenuItem.Tag = node;
                // Check is enabled only for an unlocked, unchecked item, and Uncheck only for an
                // unlocked, checked one.
                m_treeListCheckMenuItem.Enabled = tag != null && !tag.IsLocked && !tag.IsChecked;
                m_treeListUncheckMenuItem.Enabled = tag != null && !tag.IsLocked && tag.IsChecked;
                // A node with children gets the composite menu, which adds the subtree items.
                if (node.HasChildren)
                {
                    m_treeListCheckAllMenuItem.Tag = node;
                    m_treeListUncheckAllMenuItem.Tag = node;
                    m_treeListExpandAllMenuItem.Tag = node;
                    m_treeListCollapseAllMenuItem.Tag = node;
                    return m_compositeFileContextMenuStrip;
                }
                return m_singleFileContextMenuStrip;
            }

            private PopupMenu GetFolderContextMenu(TreeListNode node)
            {
                if (!ShowContextMenu)
                    return null;
                FillContextMenus();
                m_treeListCheckAllMenuItem.Tag = node;
                m_treeListUncheckAllMenuItem.Tag = node;
                m_treeListExpandAllMenuItem.Tag = node;
                m_treeListCollapseAllMenuItem.Tag = node;
                FolderTag tag = node.Tag as FolderTag;
                // Check All is disabled only for a fully checked folder, and Uncheck All is
                // enabled when any file below is checked. An empty folder reads as neither checked
                // nor partial, so it offers Check All only.
                m_treeListCheckAllMenuItem.Enabled = tag == null || !tag.IsChecked;
                m_treeListUncheckAllMenuItem.Enabled = tag == null || tag.IsChecked || tag.IsPartiallyChecked;
                return m_folderContextMenuStrip;
            }

            private PopupMenu GetBackgroudContextMenu()
            {
                if (!ShowContextMenu)
                    return null;
                FillContextMenus();
                // The tree list itself goes on Tag, so the handlers then apply to every file.
                m_treeListCheckAllMenuItem.Tag = m_treeList;
                m_treeListUncheckAllMenuItem.Tag = m_treeList;
                m_treeListExpandAllMenuItem.Tag = m_treeList;
                m_treeListCollapseAllMenuItem.Tag = m_treeList;
                // With no files, both items are disabled.
                bool anyChecked = m_gridDataModel.Tags.Any(t => t.IsChecked);
                bool anyUnchecked = m_gridDataModel.Tags.Any(t => !t.IsChecked);
                m_treeListCheckAllMenuItem.Enabled = anyUnchecked;
                m_treeListUncheckAllMenuItem.Enabled = anyChecked;
                return m_backgroundContextMenuStrip;
            }

            /// <summary>
            /// Fills the menus with the items InitializeContextMenu made.
            /// </summary>
            private bool m_contextMenusFilled;

            private void FillContextMenus()
            {
                // Runs only once; the flag keeps the items from being added again.
                if (m_contextMenusFilled)
                    return;
                m_contextMenusFilled = true;
                // The same item objects are placed in all four menus, so the Tag and Enabled
                // values set just before a menu opens are what its click sees.
                m_singleFileContextMenuStrip.AddItems(new BarItem[] { m_treeListCheckMenuItem, m_treeListUncheckMenuItem });
                m_compositeFileContextMenuStrip.AddItems(new BarItem[] { m_treeListCheckMenuItem, m_treeListUncheckMenuItem, m_treeListCheckAllMenuItem, m_treeListUncheckAllMenuItem, m_treeListExpandAllMenuItem, m_treeListCollapseAllMenuItem });
                m_folderContextMenuStrip.AddItems(new BarItem[] { m_treeListCheckAllMenuItem, m_treeListUncheckAllMenuItem, m_treeListExpandAllMenuItem, m_treeListCollapseAllMenuItem });
                m_backgroundContextMenuStrip.AddItems(new BarItem[] { m_treeListCheckAllMenuItem, m_treeListUncheckAllMenuItem, m_treeListExpandAllMenuItem, m_treeListCollapseAllMenuItem });
            }

            private void m_treeListUncheckAllMenuItem_Click(object sender, ItemClickEventArgs e)
            {
                // Tag holds either a node, meaning that subtree, or the tree list, meaning every
                // file; only one of the two branches can match.
                TreeListNode node = e.Item.Tag as TreeListNode;
                if (node != null)
                    ChangeNodeCheckState(node, true, false);

                TreeList treelist = e.Item.Tag as TreeList;
                if (treelist != null)
                    ChangeAllNodeCheckStates(treelist, false);
            }

            /// <summary>
            /// Expands the node (or every root) and all below it, making at most
            /// m_expandAllNodeThreshold new nodes.
            /// </summary>
            private void m_treeListExpandAllMenuItem_Click(object sender, ItemClickEventArgs e)
            {
                // The flag and counter are set before expanding, and the finally block clears the
                // flag even if expanding throws.
                m_bInExpandAll = true;
                m_expandAllNodeCount = 0;
                m_treeList.BeginUpdate();
                try
                {
                    TreeListNode node = e.Item.Tag as TreeListNode;
                    if (node != null)
                    {
                        ExpandAll(node);
                    }
                    else
                    {
                        foreach (TreeListNode root in m_treeList.Nodes)
                            ExpandAll(root);
                    }
                }
                finally
                {
                    m_treeList.EndUpdate();
                    m_bInExpandAll = false;
                }
            }

            private void ExpandAll(TreeListNode node)
            {
                // The node is expanded before its children are read, so the recursion reaches
                // whatever child nodes it has once expanded.
                node.Expanded = true;
                foreach (TreeListNode child in node.Nodes)
                    ExpandAll(child);
            }

            private void m_treeListCollapseAllMenuItem_Click(object sender, ItemClickEventArgs e)
            {
                TreeListNode node = e.Item.Tag as TreeListNode;
                if (node != null)
                    CollapseAll(node);
                else
                    foreach (TreeListNode root in m_treeList.Nodes)
                        CollapseAll(root);
            }

            private static void CollapseAll(TreeListNode node)
            {
                // Children are collapsed before their parent, so each subtree closes from the
                // bottom up.
                foreach (TreeListNode child in node.Nodes)
                    CollapseAll(child);
                node.Expanded = false;
            }

            #endregion
        }

        /// <summary>
        /// The folder view: vault folders as nodes with their files below them. Child nodes are
        /// made when a node is first expanded.
        /// </summary>
        private class FolderTreeView : TreeListView
        {
            public FolderTreeView(string baseContext, List<RelationshipGridColumn> columns, IEntityLookAndFeelCustomizer lookAndFeelCustomizer, GridDataModel gridDataModel, int primaryColumnWidth, bool bindDesignVisualizationFilesToParent, Form parentForm, PropertyProvider propertyProvider)
                : base(baseContext, columns, lookAndFeelCustomizer, gridDataModel, primaryColumnWidth, bindDesignVisualizationFilesToParent, parentForm, propertyProvider)
            {
            }

            public override void BuildView()
            {
                // The tree is cleared and then filled inside one unbound load, which the finally
                // block ends.
                ClearView();
                m_treeList.BeginUnboundLoad();
                try
                {
                    List<IEntity> entities = new List<IEntity>();
                    foreach (VaultHierarchyTreeNode node in m_gridDataModel.ListViewData)
                        entities.Add(node.Entity);
                    // Icons for all gathered entities are loaded up front, not node by node.
                    PreLoadIcons(entities);

                    // Folders that only lead to one other folder are skipped, so the tree starts
                    // at the first folder that holds files or more than one folder.
                    VaultHierarchyTreeNode root = m_gridDataModel.FolderViewData;
                    while (root.Children.Count == 1 && root.Children[0].IsFolder)
                        root = root.Children[0];

                    // The root node shows the folder's full name. Its children are made at once
                    // and it is expanded, while deeper folders wait for their first expand.
                    TreeListNode rootNode = AddNode(null, root.FullName, new FolderTag(root, m_gridDataModel), root.Children.Count > 0);
                    CreateChildNodes(rootNode);
                    rootNode.Expanded = true;
                }
                finally
                {
                    m_treeList.EndUnboundLoad();
                }
            }

            protected override void CreateChildNodes(TreeListNode node)
            {
                FolderTag folderTag = node.Tag as FolderTag;
                // Returns for file nodes and for folders already filled, so calling it twice does
                // not duplicate children.
                if (folderTag == null || node.FirstNode != null)
                    return;

                // Folders come before files, and each group is sorted by name, ignoring case, in
                // the current culture. Example: children b.ipt, Sub and a.iam give Sub, a.iam,
                // b.ipt.
                foreach (VaultHierarchyTreeNode child in folderTag.Node.Children.OrderBy(c => c.IsFolder ? 0 : 1).ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    if (child.IsFolder)
                    {
                        AddNode(node, child.Name, new FolderTag(child, m_gridDataModel), child.Children.Count > 0);
                    }
                    else if (child.Entity != null && !child.Entity.IsCloaked)
                    {
                        // Cloaked entities get no node. Files use the model's shared tag, so their
                        // state matches the list view and the folder states.
                        AddNode(node, child.Name, m_gridDataModel.GetFileTag(child.Entity), false);
                    }
                }
            }
        }

        #endregion
    }
}
