/*
 * Base for cursor-driven views that show a folder's PNG files as a list of fixed-size images.
 * Linking a ListView gives it a fresh context menu, and each opening of that menu is forwarded to
 * onContextMenuOpening for derived views to fill. Updates and cursor changes both rebuild the list
 * through fullUpdateList, which runs on the list's UI thread and binds whatever getItems returns.
 */
using System;
using System.Collections.Generic;

using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using telrara.Objects;

namespace telrara.Views
{
	public abstract class CImageListView: CCursorView
	{
        protected ListView _listView;
        protected ContextMenu _contextMenu;
        /// <summary>
        /// Width and height, in device-independent units, of every image built by getItems.
        /// </summary>
        protected int _imageSize = 300;

		public override void linkWithControl(object control)
		{
			if(control is ListView)
			{
				_listView = control as ListView;
                _contextMenu = new ContextMenu();
                _listView.ContextMenu = _contextMenu;

                _listView.ContextMenuOpening += _listView_ContextMenuOpening;
			}
		}

		void _listView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			onContextMenuOpening();
		}

		protected virtual void onContextMenuOpening()
		{
			
		}

		public override void update()
		{
			base.update();

			fullUpdateList();
		}

		public override void onCursorChanged()
		{
            base.onCursorChanged();

			fullUpdateList();
		}

		protected override void setControlsVisible(bool isVisible)
		{
			base.setControlsVisible(isVisible);

			if(_listView == null)
				return;
				
			// Queued to the UI thread when called from elsewhere; the queued call repeats the base
			// call.
			if(!_listView.Dispatcher.CheckAccess()) 
			{
				_listView.Dispatcher.BeginInvoke(new Action<bool>(setControlsVisible), isVisible);
				return;
			}
			
			if(isVisible) 
			{
				_listView.Visibility = Visibility.Visible;
			} 
			else 
			{
				_listView.Visibility = Visibility.Hidden;
			}
		}

		protected virtual void fullUpdateList()
		{
			if(_listView == null) {
				return;
			}

			if(!_listView.Dispatcher.CheckAccess())
			{
				_listView.Dispatcher.BeginInvoke(new Action(fullUpdateList));
				return;
			}

			// A null or non-enumerable result from getItems clears the list.
			_listView.ItemsSource = getItems() as System.Collections.IEnumerable;
		}

		public virtual object getItems()
		{
            string dir = getFolderName() ;
            if (string.IsNullOrWhiteSpace(dir))
            {
                return null;
            }
            if (!Directory.Exists(dir))
            {
                return null;
            }
            // Only the folder's top level is searched. An empty result yields null, just like a
            // blank or missing folder.
            string[] fileEntries = Directory.GetFiles(dir, "*.png");
            if (fileEntries.Length == 0)
            {
                return null;
            }
            List<Image> images = new List<Image>();
			foreach(var file in fileEntries)
			{
				// A file that fails to load is skipped, and the remaining images still show.
				try 
				{
					var image = new Image();

					BitmapImage bitmap = new BitmapImage();
					bitmap.BeginInit();
					// IgnoreImageCache makes a changed file be read again. OnLoad reads the whole
					// file at EndInit, so the file is not held open afterwards.
					bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
					bitmap.CacheOption = BitmapCacheOption.OnLoad;
					bitmap.UriSource = new System.Uri(file);
					bitmap.EndInit();

					image.Source = bitmap;
					image.Height = image.Width = _imageSize;
					image.Margin = new Thickness(5);

					images.Add(image);
				} 
				catch(Exception) 
				{}
			}
            return images;
		}

		/// <summary>
		/// Virtual, so a derived view can name its own folder in place of this fixed path.
		/// </summary>
		public virtual string getFolderName()
		{
			return @"W:\jdoe\Fire\FireSafety\docs\рекомендации_пример 1\ex1\Сценарий_01_VISIBILITY_PBZ_1.75";
		}
	}
}
