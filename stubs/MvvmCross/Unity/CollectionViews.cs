// Stand-in for the MvvmCross Unity port: collection views, their cells and the bindable collection source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using UnityEngine;

namespace Cirrious.CrossCore.Unity.Views
{
    public class IndexPath
    {
        public IndexPath(int row, int section)
        {
            Row = row;
            Section = section;
        }

        public int Row { get; private set; }
        public int Section { get; private set; }

        public int Item
        {
            get { return Row; }
        }

        public static IndexPath FromRowSection(int row, int section)
        {
            return new IndexPath(row, section);
        }

        public override bool Equals(object obj)
        {
            var other = obj as IndexPath;
            return other != null && other.Row == Row && other.Section == Section;
        }

        public override int GetHashCode()
        {
            return Row * 397 ^ Section;
        }
    }

    /// <summary>
    /// A cell of a collection view; destroying its object disposes it.
    /// </summary>
    public class UICollectionViewCell : MonoBehaviour
    {
        internal MvxUnityViewState CellState
        {
            get { return MvxUnityViewState.For(this); }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, UICollectionView> Owners = new System.Runtime.CompilerServices.ConditionalWeakTable<object, UICollectionView>();

        public UICollectionView CollectionView
        {
            get
            {
                UICollectionView owner;
                return Owners.TryGetValue(this, out owner) ? owner : null;
            }
            internal set
            {
                Owners.Remove(this);
                if (value != null)
                    Owners.Add(this, value);
            }
        }

        public string ReuseIdentifier { get; internal set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            var state = CellState;
            if (state.IsDisposed)
                return;
            state.IsDisposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// Shows one cell per item of its source. Cells are made a page per frame (Update) so that
    /// long lists load over several frames: BeginAsyncPaging and EndAsyncPaging frame each page,
    /// ProgressChanged reports the percentage made and ProgressCompleted fires when all are made.
    /// AsyncPause holds the paging.
    /// </summary>
    public partial class UICollectionView : MonoBehaviour
    {
        private const int PageSize = 10;

        private MvxCollectionViewSource _source;
        private Dictionary<string, string> _templates;
        private List<UICollectionViewCell> _cells;
        private int _pending = -1;

        public event EventHandler BeginAsyncPaging;
        public event EventHandler EndAsyncPaging;
        public event ProgressChangedEventHandler ProgressChanged;
        public event ProgressChangedEventHandler ProgressCompleted;

        public bool AsyncPause { get; set; }

        private Dictionary<string, string> Templates
        {
            get { return _templates ?? (_templates = new Dictionary<string, string>()); }
        }

        private List<UICollectionViewCell> Cells
        {
            get { return _cells ?? (_cells = new List<UICollectionViewCell>()); }
        }

        public MvxCollectionViewSource Source
        {
            get { return _source; }
            set
            {
                _source = value;
                ReloadData();
            }
        }

        public List<Transform> ChildList
        {
            get { return Cells.Where(c => c != null).Select(c => c.transform).ToList(); }
        }

        public void RegisterTemplateForCell(string path, string identifier)
        {
            Templates[identifier] = path;
        }

        public UICollectionViewCell DequeueReusableCell(string identifier, IndexPath indexPath)
        {
            string path;
            if (!Templates.TryGetValue(identifier, out path))
                path = identifier;
            var cellObject = MvxUnityViewLoader.InstantiatePrefab(path, identifier);
            var cell = cellObject.GetComponent<UICollectionViewCell>();
            if (cell == null)
                throw new InvalidOperationException("Template " + path + " has no collection view cell");
            cell.ReuseIdentifier = identifier;
            return cell;
        }

        public IndexPath IndexPathForCell(UICollectionViewCell cell)
        {
            var index = Cells.IndexOf(cell);
            return index < 0 ? null : new IndexPath(index, 0);
        }

        public UICollectionViewCell CellForItem(IndexPath indexPath)
        {
            return indexPath == null || indexPath.Row < 0 || indexPath.Row >= Cells.Count ? null : Cells[indexPath.Row];
        }

        public void ItemSelected(IndexPath indexPath)
        {
            if (_source != null && indexPath != null)
                _source.ItemSelected(this, indexPath);
        }

        public void ReloadData()
        {
            foreach (var cell in Cells)
                DestroyCell(cell);
            Cells.Clear();
            _pending = _source == null ? -1 : 0;
        }

        internal void HandleCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (_pending >= 0)
            {
                // still paging in: the remaining items are read from the source as they come
                if (args.Action != NotifyCollectionChangedAction.Add || args.NewStartingIndex < Cells.Count)
                    ReloadData();
                return;
            }
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var index = args.NewStartingIndex < 0 ? Cells.Count : args.NewStartingIndex;
                    for (var i = 0; i < args.NewItems.Count; i++)
                        InsertCell(index + i);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (args.OldStartingIndex < 0)
                    {
                        ReloadData();
                        break;
                    }
                    for (var i = 0; i < args.OldItems.Count && args.OldStartingIndex < Cells.Count; i++)
                    {
                        DestroyCell(Cells[args.OldStartingIndex]);
                        Cells.RemoveAt(args.OldStartingIndex);
                    }
                    break;
                default:
                    ReloadData();
                    break;
            }
        }

        private void InsertCell(int index)
        {
            _source.CreateCell(this, new IndexPath(index, 0));
        }

        // The cell takes its place before its item is bound, so a cell whose bind throws is still
        // the item's one cell.
        internal void Attach(UICollectionViewCell cell, int index)
        {
            cell.CollectionView = this;
            var parent = transform;
            FindCellParent(ref parent);
            cell.transform.parent = parent;
            Cells.Insert(Math.Min(index, Cells.Count), cell);
        }

        partial void FindCellParent(ref Transform parent);

        private static void DestroyCell(UICollectionViewCell cell)
        {
            if (cell == null)
                return;
            cell.Dispose();
            UnityEngine.Object.Destroy(cell.gameObject);
        }

        protected virtual void Update()
        {
            if (_pending < 0 || _source == null || AsyncPause)
                return;
            var count = _source.ItemCount;
            Raise(BeginAsyncPaging);
            var end = Math.Min(count, _pending + PageSize);
            // The item is counted as made before its cell is bound: a bind that throws leaves
            // that one cell and the next frame goes on with the next item.
            while (_pending < end)
                InsertCell(_pending++);
            Raise(EndAsyncPaging);
            var percent = count == 0 ? 100 : _pending * 100 / count;
            var progress = ProgressChanged;
            if (progress != null)
                progress(this, new ProgressChangedEventArgs(percent, null));
            if (_pending >= count)
            {
                _pending = -1;
                var completed = ProgressCompleted;
                if (completed != null)
                    completed(this, new ProgressChangedEventArgs(100, null));
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Unity.Views
{
    using Cirrious.CrossCore.Unity.Views;

    /// <summary>
    /// Feeds a collection view from a bound ItemsSource: each item gets a cell whose data context is
    /// the item; collection changes add and remove cells.
    /// </summary>
    public class MvxCollectionViewSource
    {
        private static readonly Dictionary<Type, string> DefaultIdentifiers = new Dictionary<Type, string>();

        private IEnumerable _itemsSource;
        private object _selectedItem;

        public MvxCollectionViewSource(UICollectionView collectionView)
        {
            CollectionView = collectionView;
        }

        protected UICollectionView CollectionView { get; private set; }

        public ICommand SelectionChangedCommand { get; set; }

        public event EventHandler SelectedItemChanged;

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (ReferenceEquals(_selectedItem, value))
                    return;
                _selectedItem = value;
                var handler = SelectedItemChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                    return;
                var oldCollection = _itemsSource as INotifyCollectionChanged;
                if (oldCollection != null)
                    oldCollection.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                var newCollection = _itemsSource as INotifyCollectionChanged;
                if (newCollection != null)
                    newCollection.CollectionChanged += OnCollectionChanged;
                ReloadData();
            }
        }

        public int ItemCount
        {
            get
            {
                if (_itemsSource == null)
                    return 0;
                var collection = _itemsSource as ICollection;
                return collection != null ? collection.Count : _itemsSource.Cast<object>().Count();
            }
        }

        public virtual object GetItemAt(IndexPath indexPath)
        {
            if (_itemsSource == null)
                return null;
            var list = _itemsSource as IList;
            if (list != null)
                return indexPath.Row < list.Count ? list[indexPath.Row] : null;
            return _itemsSource.Cast<object>().ElementAtOrDefault(indexPath.Row);
        }

        public virtual void ReloadData()
        {
            if (CollectionView != null && ReferenceEquals(CollectionView.Source, this))
                CollectionView.ReloadData();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (CollectionView != null && ReferenceEquals(CollectionView.Source, this))
                CollectionView.HandleCollectionChanged(args);
        }

        internal UICollectionViewCell CreateCell(UICollectionView collectionView, IndexPath indexPath)
        {
            var item = GetItemAt(indexPath);
            var cell = GetOrCreateCellFor(collectionView, indexPath, item);
            if (cell == null)
                return null;
            collectionView.Attach(cell, indexPath.Row);
            var bindable = cell as IMvxDataConsumer;
            if (bindable != null)
                bindable.DataContext = item;
            return cell;
        }

        protected virtual UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item)
        {
            return collectionView.DequeueReusableCell(DefaultCellIdentifierFor(item), indexPath);
        }

        public virtual void ItemSelected(UICollectionView collectionView, IndexPath indexPath)
        {
            var item = GetItemAt(indexPath);
            var command = SelectionChangedCommand;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
            SelectedItem = item;
        }

        /// <summary>
        /// The cell class whose typed ViewModel property is the item's type, or by name (FooViewModel
        /// shows in FooView); its [MvxUnityView] url, or else its class name, is the template path.
        /// </summary>
        protected static string DefaultCellIdentifierFor(object item)
        {
            if (item == null)
                return string.Empty;
            var itemType = item.GetType();
            lock (DefaultIdentifiers)
            {
                string identifier;
                if (DefaultIdentifiers.TryGetValue(itemType, out identifier))
                    return identifier;
                var cellTypes = new[] { typeof(UICollectionViewCell).Assembly, itemType.Assembly }.Distinct()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .Where(t => typeof(UICollectionViewCell).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                    .ToList();
                var cellType = cellTypes.FirstOrDefault(t => t.GetProperties().Any(p => p.Name == "ViewModel" && p.DeclaringType == t && p.PropertyType == itemType));
                if (cellType == null && itemType.Name.EndsWith("ViewModel"))
                {
                    var viewName = itemType.Name.Substring(0, itemType.Name.Length - "Model".Length);
                    cellType = cellTypes.FirstOrDefault(t => t.Name == viewName);
                }
                identifier = cellType == null ? itemType.Name : MvxUnityViewLoader.PrefabPathFor(cellType);
                DefaultIdentifiers[itemType] = identifier;
                return identifier;
            }
        }
    }

    /// <summary>
    /// A bindable collection view cell: its data context is its item, bindings live in its binding
    /// context.
    /// </summary>
    public class MvxCollectionViewCell : UICollectionViewCell, IMvxBindingContextOwner, IMvxDataConsumer
    {
        private IMvxBindingContext Context
        {
            get
            {
                var state = CellState;
                if (state.BindingContext == null)
                    state.BindingContext = new MvxBindingContext();
                return state.BindingContext;
            }
        }

        public IMvxBindingContext BindingContext
        {
            get { return Context; }
            set { CellState.BindingContext = value; }
        }

        public object DataContext
        {
            get { return Context.DataContext; }
            set { Context.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Context.ClearAllBindings();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A bindable view that is not a controller (a part of a screen bound to its own data context).
    /// </summary>
    public class MvxView : MonoBehaviour, IMvxBindingContextOwner, IMvxDataConsumer
    {
        private IMvxBindingContext Context
        {
            get
            {
                var state = MvxUnityViewState.For(this);
                if (state.BindingContext == null)
                    state.BindingContext = new MvxBindingContext();
                return state.BindingContext;
            }
        }

        public IMvxBindingContext BindingContext
        {
            get { return Context; }
            set { MvxUnityViewState.For(this).BindingContext = value; }
        }

        public object DataContext
        {
            get { return Context.DataContext; }
            set { Context.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            var state = MvxUnityViewState.For(this);
            if (state.IsDisposed)
                return;
            state.IsDisposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Context.ClearAllBindings();
        }
    }
}
