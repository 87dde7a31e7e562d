// Stand-in for the shared document client's search and shortcut view models (Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel
{
    /// <summary>A heading under which search options are listed.</summary>
    public class SearchOptionGroup
    {
        public SearchOptionGroup(string name, int order) { Name = name; Order = order; }
        public string Name { get; }
        public int Order { get; }
        public override string ToString() => Name;
    }

    public static class SearchOptionGroupCollection
    {
        public static SearchOptionGroup BasicSearchOptionGroup { get; } = new SearchOptionGroup("Search", 0);
        public static SearchOptionGroup ByPropertySearchOptionGroup { get; } = new SearchOptionGroup("Search by property", 1);
        public static SearchOptionGroup RecentSearchOptionGroup { get; } = new SearchOptionGroup("Recent searches", 2);
        public static IList<SearchOptionGroup> All { get; } = new[] { BasicSearchOptionGroup, ByPropertySearchOptionGroup, RecentSearchOptionGroup };
    }

    /// <summary>One entry of the search box's option list: search by a property (or all) for a keyword.</summary>
    public class SearchOptionItem : IComparable, INotifyPropertyChanged
    {
        private string m_displayName, m_systemName, m_keyword;

        public SearchOptionItem(string displayName, string systemName, string keyword, SearchOptionGroup group)
        {
            m_displayName = displayName; m_systemName = systemName; m_keyword = keyword; Group = group;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string DisplayName { get { return m_displayName; } set { m_displayName = value; Raise(nameof(DisplayName)); } }
        public string SystemName { get { return m_systemName; } set { m_systemName = value; Raise(nameof(SystemName)); } }
        public string Keyword { get { return m_keyword; } set { m_keyword = value; Raise(nameof(Keyword)); } }
        public SearchOptionGroup Group { get; }

        public virtual int CompareTo(object obj)
        {
            if (!(obj is SearchOptionItem other)) return 1;
            int g = (Group?.Order ?? 0).CompareTo(other.Group?.Order ?? 0);
            return g != 0 ? g : string.Compare(DisplayName, other.DisplayName, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString() => DisplayName;

        protected void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>A list of search options that can be saved and loaded.</summary>
    public class SearchOptionItemCollection
    {
        protected List<SearchOptionItem> _searchOptionItems = new List<SearchOptionItem>();

        public virtual void Add(SearchOptionItem item) { if (item != null) _searchOptionItems.Add(item); }
        public virtual void Remove(SearchOptionItem item) => _searchOptionItems.Remove(item);
        public virtual void Clear() => _searchOptionItems.Clear();
        public List<SearchOptionItem> GetItems() => new List<SearchOptionItem>(_searchOptionItems);
        public virtual int Count => _searchOptionItems.Count;

        /// <summary>Saves the items under the given folder; the base list keeps nothing on disk.</summary>
        public virtual void Save(string filePathPrefix) { }
        public virtual void Load(string filePathPrefix) { }
    }

    public delegate void CreateSearchOptionsHandler(ObservableCollection<SearchOptionItem> collection, SearchControlViewModel viewModel);
    public delegate string SelectedSearchOptionsHandler(SearchOptionItem selectedOption, string enteredKeyword);

    /// <summary>The search box: its text, options, scope switches and the commands that run and save a search.</summary>
    public class SearchControlViewModel : INotifyPropertyChanged
    {
        private readonly CreateSearchOptionsHandler m_createOptions;
        private readonly Action<string> m_execute;
        private readonly Func<bool> m_canExecute, m_canSave;
        private readonly Action m_save, m_savePreferences;
        private readonly Func<object, bool> m_filter;
        private SearchOptionItem m_selected;
        private string m_searchText = string.Empty;
        private bool m_searchFiles = true, m_searchFolders, m_searchItems, m_searchSubFolders = true, m_searchAll, m_ignoreObsolete;
        private Visibility m_itemVisibility = Visibility.Visible, m_ignoreObsoleteVisibility = Visibility.Visible;
        private Action<string> m_searchCompleted;

        public SearchControlViewModel(CreateSearchOptionsHandler createSearchOptions, Action<string> executeSearch, Func<bool> canStartSearch,
            Action executeSaveSearch, Func<bool> canSaveSearch, Func<object, bool> filterSearchOption, Action savePreferences)
        {
            m_createOptions = createSearchOptions;
            m_execute = executeSearch; m_canExecute = canStartSearch; m_save = executeSaveSearch; m_canSave = canSaveSearch;
            m_filter = filterSearchOption; m_savePreferences = savePreferences;
            m_searchCompleted = message => { IsSearching = false; LastSearchMessage = message; Raise(nameof(IsSearching)); };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event SelectedSearchOptionsHandler SelectedSeachOptions;

        public ObservableCollection<SearchOptionItem> SearchOptions { get; private set; } = new ObservableCollection<SearchOptionItem>();

        public SearchOptionItem SelectedSearchOption
        {
            get { return m_selected; }
            set
            {
                m_selected = value; Raise(nameof(SelectedSearchOption));
                string text = SelectedSeachOptions?.Invoke(value, m_searchText);
                if (text != null) SearchText = text;
            }
        }

        public string SearchText { get { return m_searchText; } set { m_searchText = value ?? string.Empty; Raise(nameof(SearchText)); } }
        public bool SearchFiles { get { return m_searchFiles; } set { m_searchFiles = value; Raise(nameof(SearchFiles)); } }
        public bool SearchFolders { get { return m_searchFolders; } set { m_searchFolders = value; Raise(nameof(SearchFolders)); } }
        public bool SearchItems { get { return m_searchItems; } set { m_searchItems = value; Raise(nameof(SearchItems)); } }
        public bool SearchSubFolders { get { return m_searchSubFolders; } set { m_searchSubFolders = value; Raise(nameof(SearchSubFolders)); } }
        public bool SearchAll { get { return m_searchAll; } set { m_searchAll = value; Raise(nameof(SearchAll)); } }
        public bool SearchIgnoreObsolete { get { return m_ignoreObsolete; } set { m_ignoreObsolete = value; Raise(nameof(SearchIgnoreObsolete)); } }
        public Visibility ItemVisibility { get { return m_itemVisibility; } set { m_itemVisibility = value; Raise(nameof(ItemVisibility)); } }
        public Visibility IgnoreObsoleteVisibility { get { return m_ignoreObsoleteVisibility; } set { m_ignoreObsoleteVisibility = value; Raise(nameof(IgnoreObsoleteVisibility)); } }
        public bool IsSearching { get; private set; }
        /// <summary>What the last search reported when it ended.</summary>
        public string LastSearchMessage { get; private set; }

        /// <summary>Hands the caller the callback that ends a running search.</summary>
        public void SetSearchCompleted(ref Action<string> searchCompleted) => searchCompleted = m_searchCompleted;

        public void PopulateSearchOptionItems()
        {
            var options = new ObservableCollection<SearchOptionItem>();
            m_createOptions?.Invoke(options, this);
            SearchOptions = options;
            Raise(nameof(SearchOptions));
        }

        /// <summary>Whether a search can start with the current text (asks the owner's check).</summary>
        public bool CanSearch() => m_canExecute == null || m_canExecute();

        /// <summary>Runs the owner's search with the current text.</summary>
        public void Search()
        {
            if (!CanSearch()) return;
            IsSearching = true; Raise(nameof(IsSearching));
            m_execute?.Invoke(SearchText);
        }

        public bool CanSaveSearch() => m_canSave == null || m_canSave();
        public void SaveSearch() { if (CanSaveSearch()) m_save?.Invoke(); }
        public void SavePreferences() => m_savePreferences?.Invoke();

        /// <summary>Whether an option is shown for the text typed so far.</summary>
        public bool Filter(SearchOptionItem item) => m_filter == null || m_filter(item);

        private void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>The shortcut pane of the select dialogs: the user's shortcuts and the selected one.</summary>
    public class ShortcutControlViewModel : INotifyPropertyChanged
    {
        private object m_selected;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SelectedShortcutChanged;

        /// <summary>The control that shows the shortcuts.</summary>
        public object ShortCutControl { get; set; }

        public ObservableCollection<object> Shortcuts { get; } = new ObservableCollection<object>();

        public object SelectedShortcut
        {
            get { return m_selected; }
            set { m_selected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedShortcut))); SelectedShortcutChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    /// <summary>The saved searches pane of the select dialogs.</summary>
    public class SavedSearchesViewModel : INotifyPropertyChanged
    {
        private object m_selected;
        public SavedSearchesViewModel() { }
        public SavedSearchesViewModel(Connectivity.Explorer.Framework.ISearchProvider provider) { SearchProvider = provider; }
        /// <summary>Where the saved searches come from and run.</summary>
        public Connectivity.Explorer.Framework.ISearchProvider SearchProvider { get; }
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<object> SavedSearches { get; } = new ObservableCollection<object>();
        public object SelectedSearch
        {
            get { return m_selected; }
            set { m_selected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedSearch))); }
        }
    }

    /// <summary>The sidebar of the select dialogs: a drop-down switching between shortcuts and saved searches, the search box and action buttons.</summary>
    public class SelectDialogSideBarControlViewModel : INotifyPropertyChanged
    {
        public enum DropDownItems { Shortcuts = 0, SavedSearches = 1 }
        public delegate void ShortcutInitialized();
        public delegate void DropDownItemChanged(DropDownItems changedItem);

        private DropDownItems m_selected;
        private bool m_shortcutsShown;

        public SelectDialogSideBarControlViewModel(SavedSearchesViewModel savedSearches,
            ObservableCollection<Connectivity.ClientShared.Doc.Presentation.API.Controls.SelectDialogButtonOption> buttons,
            SearchControlViewModel search, ShortcutControlViewModel shortcuts)
        {
            SavedSearches = savedSearches; Buttons = buttons ?? new ObservableCollection<Connectivity.ClientShared.Doc.Presentation.API.Controls.SelectDialogButtonOption>();
            Search = search; Shortcuts = shortcuts;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event ShortcutInitialized shortcutInitialized;
        public event DropDownItemChanged dropDownItemChanged;

        public SavedSearchesViewModel SavedSearches { get; }
        public ObservableCollection<Connectivity.ClientShared.Doc.Presentation.API.Controls.SelectDialogButtonOption> Buttons { get; }
        public SearchControlViewModel Search { get; }
        public ShortcutControlViewModel Shortcuts { get; }

        /// <summary>The pane shown; the shortcuts are filled the first time they are shown.</summary>
        public DropDownItems SelectedDropDownItem
        {
            get { return m_selected; }
            set
            {
                bool changed = m_selected != value;
                m_selected = value;
                if (value == DropDownItems.Shortcuts && !m_shortcutsShown) { m_shortcutsShown = true; shortcutInitialized?.Invoke(); }
                if (changed) { dropDownItemChanged?.Invoke(value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedDropDownItem))); }
            }
        }
    }
}

namespace Connectivity.ClientShared.Doc.Presentation.API.Controls
{
    /// <summary>An action button of the select dialogs' sidebar.</summary>
    public class SelectDialogButtonOption
    {
        public SelectDialogButtonOption() { }
        public SelectDialogButtonOption(string text, Action action) { Text = text; Action = action; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public System.Drawing.Image Image { get; set; }
        public Action Action { get; set; }
        public bool Enabled { get; set; } = true;
        public void Execute() { if (Enabled) Action?.Invoke(); }
    }
}
