using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using telrara.Buses;
using telrara.Executors;
using telrara.Info;
using telrara.Objects;

namespace telrara.Views.TreeView
{
	// Inside this namespace the name TreeView means the namespace itself.
	using WpfTreeView = System.Windows.Controls.TreeView;

	/// <summary>
	/// Base of the object tree views. The tree shows the model's objects of the class names given by
	/// addClassName, each under its parent (when the parent is shown too), as TreeViewItems whose Tag
	/// is the object. Selecting an item sets the cursor; a cursor change selects the item. The context
	/// menu is filled by the query given to setCreateContextMenuQueryCode (parameter "Menu"), for the
	/// current object. An object that CanDragObject allows is dragged in the "telraraObjectFormat"
	/// format; onTrvDrop handles the drop.
	/// </summary>
	public abstract class CTreeView : CView
	{
		public const string DragDataFormat = "telraraObjectFormat";

		private WpfTreeView _treeView;
		private List<string> _classNames = new List<string>();
		private int _createContextMenuQueryCode = -1;
		private Point _dragStartPoint;
		private bool _isDragStartPointSet = false;

		public override void initialize()
		{
			base.initialize();

			MessageBus.subscribeToMessage((int)MessageCode.UPDATE_TREE_VIEW, onUpdateTreeView);
			MessageBus.subscribeToMessage((int)MessageCode.CURSOR_CHANGED, onCursorChanged);
			MessageBus.subscribeToMessage((int)MessageCode.EXPAND_ALL_TREE_VIEW_ITEMS, onExpandAllItems);
			MessageBus.subscribeToMessage((int)MessageCode.COLLAPSE_ALL_TREE_VIEW_ITEMS, onCollapseAllItems);
		}

		public override void linkWithControl(object control)
		{
			WpfTreeView treeView = control as WpfTreeView;
			if (treeView == null)
				return;

			_treeView = treeView;
			_treeView.SelectedItemChanged += onTrvSelectedItemChanged;
			_treeView.PreviewMouseRightButtonDown += onTrvPreviewMouseRightButtonDown;
			_treeView.PreviewMouseLeftButtonDown += onTrvPreviewMouseLeftButtonDown;
			_treeView.PreviewMouseMove += onTrvPreviewMouseMove;
			_treeView.AllowDrop = true;
			_treeView.Drop += onTrvDrop;
			_treeView.ContextMenu = new ContextMenu();
			_treeView.ContextMenuOpening += onTrvContextMenuOpening;

			fillTree();
		}

		public override void update()
		{
			base.update();

			fillTree();
		}

		/// <summary>
		/// Adds a short class name of the objects shown in the tree.
		/// </summary>
		protected void addClassName(string className)
		{
			if (_classNames.Contains(className))
				return;
			_classNames.Add(className);
		}

		/// <summary>
		/// Sets the query code sent (with parameter "Menu") to fill the context menu.
		/// </summary>
		protected void setCreateContextMenuQueryCode(int queryCode)
		{
			_createContextMenuQueryCode = queryCode;
		}

		/// <summary>
		/// Whether the object may be dragged; nothing is dragged by default.
		/// </summary>
		protected virtual bool CanDragObject(object drag_object)
		{
			return false;
		}

		/// <summary>
		/// Drop on the tree; e.Source is the TreeViewItem dropped on and the data holds the dragged
		/// object in the "telraraObjectFormat" format. The base only marks the event handled.
		/// </summary>
		protected virtual void onTrvDrop(object sender, DragEventArgs e)
		{
			e.Handled = true;
		}

		#region Filling

		/// <summary>
		/// Rebuilds the items from the model, keeping the expanded items expanded and selecting the
		/// current object.
		/// </summary>
		protected void fillTree()
		{
			if (_treeView == null || _model == null)
				return;

			if (!_treeView.Dispatcher.CheckAccess())
			{
				_treeView.Dispatcher.BeginInvoke(new Action(fillTree));
				return;
			}

			List<object> expandedObjects = new List<object>();
			foreach (TreeViewItem item in getAllItems())
			{
				if (item.IsExpanded)
					expandedObjects.Add(item.Tag);
			}

			_treeView.Items.Clear();

			List<IObject> objects = _model.getObjectsByClassNames(_classNames);
			List<IObject> rootObjects = objects.Where(obj => obj.getParent() == null || !objects.Contains(obj.getParent())).ToList();
			foreach (IObject obj in sortObjects(rootObjects))
			{
				_treeView.Items.Add(createItem(obj, objects, expandedObjects));
			}

			selectObject(getCurrentObject());
		}

		private TreeViewItem createItem(IObject obj, List<IObject> objects, List<object> expandedObjects)
		{
			TreeViewItem item = new TreeViewItem();
			item.Header = obj.getName();
			item.Tag = obj;
			item.IsExpanded = expandedObjects.Contains(obj);

			List<IObject> childs = obj.getChildsCast<IObject>().Where(child => objects.Contains(child)).ToList();
			foreach (IObject child in sortObjects(childs))
			{
				item.Items.Add(createItem(child, objects, expandedObjects));
			}
			return item;
		}

		/// <summary>
		/// Invisible objects are left out; ordered objects go by Order, then by name, the others keep
		/// the model's order.
		/// </summary>
		private IEnumerable<IObject> sortObjects(List<IObject> objects)
		{
			return objects
				.Where(obj => obj.isVisible())
				.OrderBy(obj => obj is IOrderedObject ? ((IOrderedObject)obj).Order : 0)
				.ThenBy(obj => obj is IOrderedObject ? obj.getName() : string.Empty);
		}

		private List<TreeViewItem> getAllItems()
		{
			List<TreeViewItem> result = new List<TreeViewItem>();
			foreach (object item in _treeView.Items)
			{
				addItems(item as TreeViewItem, result);
			}
			return result;
		}

		private void addItems(TreeViewItem item, List<TreeViewItem> result)
		{
			if (item == null)
				return;
			result.Add(item);
			foreach (object child in item.Items)
			{
				addItems(child as TreeViewItem, result);
			}
		}

		/// <summary>
		/// Selects the item of the object and expands its parents; nothing when it is not shown.
		/// </summary>
		private void selectObject(IObject obj)
		{
			if (obj == null)
				return;

			TreeViewItem item = getAllItems().FirstOrDefault(treeItem => treeItem.Tag == obj);
			if (item == null || item.IsSelected)
				return;

			TreeViewItem parent = item.Parent as TreeViewItem;
			while (parent != null)
			{
				parent.IsExpanded = true;
				parent = parent.Parent as TreeViewItem;
			}
			item.IsSelected = true;
		}

		#endregion

		#region Messages

		private void onUpdateTreeView(object args)
		{
			fillTree();
		}

		private void onCursorChanged(object args)
		{
			if (_treeView == null)
				return;

			if (!_treeView.Dispatcher.CheckAccess())
			{
				_treeView.Dispatcher.BeginInvoke(new Action<object>(onCursorChanged), args);
				return;
			}

			selectObject(getCurrentObject());
		}

		private void onExpandAllItems(object args)
		{
			setAllItemsExpanded(true);
		}

		private void onCollapseAllItems(object args)
		{
			setAllItemsExpanded(false);
		}

		private void setAllItemsExpanded(bool isExpanded)
		{
			if (_treeView == null)
				return;

			if (!_treeView.Dispatcher.CheckAccess())
			{
				_treeView.Dispatcher.BeginInvoke(new Action<bool>(setAllItemsExpanded), isExpanded);
				return;
			}

			foreach (TreeViewItem item in getAllItems())
			{
				item.IsExpanded = isExpanded;
			}
		}

		#endregion

		#region Tree events

		private void onTrvSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			TreeViewItem item = e.NewValue as TreeViewItem;
			if (item == null)
				return;

			setCurrentObject(item.Tag as IObject);
		}

		// A right click selects the item under the mouse, so the context menu is built for it.
		private void onTrvPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			TreeViewItem item = findItem(e.OriginalSource as DependencyObject);
			if (item == null)
				return;

			item.IsSelected = true;
			item.Focus();
		}

		private void onTrvContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			ContextMenu menu = _treeView.ContextMenu;
			if (_createContextMenuQueryCode < 0 || menu == null)
			{
				e.Handled = true;
				return;
			}

			MessageBus.sendQuery(new CQuery(_createContextMenuQueryCode, "Menu", menu));

			// An empty menu is not opened.
			if (menu.Items.Count == 0)
				e.Handled = true;
		}

		private void onTrvPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_dragStartPoint = e.GetPosition(_treeView);
			_isDragStartPointSet = true;
		}

		private void onTrvPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed || !_isDragStartPointSet)
				return;

			Vector diff = e.GetPosition(_treeView) - _dragStartPoint;
			if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
				Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;

			_isDragStartPointSet = false;

			TreeViewItem item = findItem(e.OriginalSource as DependencyObject);
			if (item == null)
				return;

			IObject obj = item.Tag as IObject;
			if (obj == null || !CanDragObject(obj))
				return;

			DragDrop.DoDragDrop(item, new DataObject(DragDataFormat, obj), DragDropEffects.Move);
		}

		private static TreeViewItem findItem(DependencyObject element)
		{
			while (element != null && !(element is TreeViewItem))
			{
				element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
			}
			return element as TreeViewItem;
		}

		#endregion
	}
}
