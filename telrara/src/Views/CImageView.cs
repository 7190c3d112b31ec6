/*
 * Base for cursor-driven views that show one picture in a WPF Image. Updates and cursor changes
 * call fullUpdateImage, which moves to the Image's UI thread and asks getImageSource for a bitmap.
 * That method first tries the file path from getImagePath. Failing that, it reads the current
 * object's resource from the project package into memory through loadImageStream. Each step
 * returns null rather than throwing when a path, project file, object or resource key is missing.
 */
using System;

using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using telrara.Objects;
using telrara.Buses;
using telrara.Project;

namespace telrara.Views
{
    public abstract class CImageView: CCursorView
    {
        protected Image _image;

        public override void linkWithControl(object control)
        {
            if(control is Image)
            {
                _image = control as Image;
            }
        }

        public override void update()
        {
            base.update();

            fullUpdateImage();
        }

        public override void onCursorChanged()
        {
            base.onCursorChanged();

            fullUpdateImage();
        }

        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);

            if (_image == null)
                return;

            // Same UI-thread hand-off as fullUpdateImage; the queued call repeats the base call.
            if (!_image.Dispatcher.CheckAccess()) 
            {
                _image.Dispatcher.BeginInvoke( new Action<bool>(setControlsVisible) , isVisible);
                return;
            }

            if (isVisible)
            {
                _image.Visibility = Visibility.Visible;
            }
            else
            {
                _image.Visibility = Visibility.Hidden;
            }
        }

        protected virtual void fullUpdateImage()
        {
            if (_image == null) {
                return;
            }

            if (!_image.Dispatcher.CheckAccess())
            {
                _image.Dispatcher.BeginInvoke(new Action(fullUpdateImage));
                return;
            }

            // If loading throws, Source is left unchanged, so the previous picture stays on
            // screen.
            try
            {
                _image.Source = getImageSource() as BitmapImage;
            }
            catch (Exception)
            {
            }
        }

        public virtual object getImageSource()
        {
            string path = getImagePath();
            if (string.IsNullOrWhiteSpace(path)) 
            {
                return null;
            }

            // A file that exists at the path takes priority over the package.
            if (File.Exists(path))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(path);
                bitmap.EndInit();
                return bitmap;
            }

            string projectFile = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            // The package route needs a project file that exists on disk.
            if (string.IsNullOrWhiteSpace(projectFile) || !File.Exists(projectFile))
            {
                return null;
            }

            // The stream can be disposed after the bitmap is returned because OnLoad copies all
            // bitmap data during EndInit.
            using (MemoryStream stream = new MemoryStream())
            {
                loadImageStream(stream);
                // An empty stream means nothing was read, and null is returned.
                if (stream.Length > 0)
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    return bitmap;
                }
            }
            return null;
        }

        /// <summary>
        /// Virtual. A derived view can return its own path, or a blank one to go straight to the
        /// package.
        /// </summary>
        public virtual string getImagePath()
        {
            return @"W:\jdoe\Fire\FireSafety\docs\рекомендации_пример 1\ex1\Сценарий_01_VISIBILITY_PBZ_1.75\SOOT VISIBILITY_00240.png";
        }

        /// <summary>
        /// Fills the stream with the package entry named "/" plus the current object's resource
        /// key, so key "img1" reads "/img1". If that entry yields no bytes and a clone prototype
        /// key is set, the prototype's entry is read instead.
        /// </summary>
        public virtual void loadImageStream(Stream stream)
        {
            IObject currentObject = getCurrentObject();
            if (currentObject == null) {
                return;
            }

            CResourceProperty resourceProp = currentObject.getProperty<CResourceProperty>();
            if (resourceProp == null) {
                return;
            }

            string resourceKey = resourceProp.getResourceKey();
            if (string.IsNullOrWhiteSpace(resourceKey)) {
                return;
            }

            string projectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            // Any read failure is swallowed, and the caller then sees whatever length the stream
            // has.
            try
            {
                var packageManager = new ProjectPackageManager();
                packageManager.readDataFromPackage(projectFileName, "/" + resourceKey, stream);
                if (stream.Length == 0 && !string.IsNullOrWhiteSpace(resourceProp.ClonePrototypeResourceKey))
                {
                    packageManager.readDataFromPackage(projectFileName, "/" + resourceProp.ClonePrototypeResourceKey, stream);
                }
            }
            catch (Exception)
            {
            }
            // Rewound so a reader such as BitmapImage starts at the first byte.
            stream.Position = 0;
        }
    }
}
