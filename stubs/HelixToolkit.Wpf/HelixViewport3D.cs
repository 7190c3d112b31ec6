// Stand-in for HelixToolkit.Wpf (vendor library, not served by NuGet here). Written from the calls
// made by C3DView, bravobex3DViewBase, bravobex3DView and bravobex3DExecutor only. It is a plain
// WPF Viewport3D with a camera; it adds no drawing of its own, and it reads no model files: a
// loaded file is an empty model group.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace HelixToolkit.Wpf
{
    public enum CameraRotationMode { Turnball }

    /// <summary>
    /// A content control holding a Viewport3D that looks through a perspective camera.
    /// </summary>
    public class HelixViewport3D : ContentControl
    {
        private readonly Viewport3D _viewport = new Viewport3D();

        public HelixViewport3D()
        {
            _viewport.Camera = new PerspectiveCamera(new Point3D(0, 0, 10), new Vector3D(0, 0, -10), new Vector3D(0, 1, 0), 45);
            Content = _viewport;
            CameraController = new CameraController(this);
        }

        public Viewport3D Viewport
        {
            get { return _viewport; }
        }

        public Visual3DCollection Children
        {
            get { return _viewport.Children; }
        }

        public ProjectionCamera Camera
        {
            get { return _viewport.Camera as ProjectionCamera; }
        }

        public CameraController CameraController { get; }
    }

    /// <summary>
    /// Reads and moves the camera of a viewport; the target is the point the camera looks at.
    /// </summary>
    public class CameraController
    {
        private readonly HelixViewport3D _viewport;

        public CameraController(HelixViewport3D viewport)
        {
            _viewport = viewport;
        }

        public CameraRotationMode CameraRotationMode { get; set; }

        public Point3D CameraPosition
        {
            get { return _viewport.Camera.Position; }
            set { _viewport.Camera.Position = value; }
        }

        public Vector3D CameraLookDirection
        {
            get { return _viewport.Camera.LookDirection; }
            set { _viewport.Camera.LookDirection = value; }
        }

        public Vector3D CameraUpDirection
        {
            get { return _viewport.Camera.UpDirection; }
            set { _viewport.Camera.UpDirection = value; }
        }

        public Point3D CameraTarget
        {
            get { return CameraPosition + CameraLookDirection; }
            set { CameraLookDirection = value - CameraPosition; }
        }
    }

    /// <summary>
    /// A white directional light from above, so the model is lit.
    /// </summary>
    public class SunLight : ModelVisual3D
    {
        public SunLight()
        {
            Content = new DirectionalLight(Colors.White, new Vector3D(-1, -1, -1));
        }
    }

    /// <summary>
    /// Keeps the box to mark around the selected part; the stand-in does not draw its edges.
    /// </summary>
    public class BoundingBoxVisual3D : ModelVisual3D
    {
        public Rect3D BoundingBox { get; set; } = Rect3D.Empty;
    }

    /// <summary>
    /// Model file import. The stand-in has no file format readers: every file loads as an empty
    /// group, so the view shows no model and no meshes are made from it.
    /// </summary>
    public class ModelImporter
    {
        public Model3DGroup Load(string path, Dispatcher dispatcher, bool freeze)
        {
            return new Model3DGroup();
        }
    }

    public static class CameraHelper
    {
        /// <summary>
        /// Moves the camera back along its look direction until the bounds of all models fit the
        /// field of view. The animation time is not used: the stand-in does not animate.
        /// </summary>
        public static void ZoomExtents(ProjectionCamera camera, Viewport3D viewport, double animationTime)
        {
            Rect3D bounds = Rect3D.Empty;
            foreach (Visual3D visual in viewport.Children)
            {
                ModelVisual3D modelVisual = visual as ModelVisual3D;
                if (modelVisual != null && modelVisual.Content != null && !(modelVisual.Content is Light))
                    bounds.Union(modelVisual.Content.Bounds);
            }
            if (bounds.IsEmpty)
                return;
            Point3D center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            double radius = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2;
            PerspectiveCamera perspective = camera as PerspectiveCamera;
            double distance = perspective != null ? radius / Math.Sin(perspective.FieldOfView * Math.PI / 360) : radius * 2;
            Vector3D direction = camera.LookDirection;
            direction.Normalize();
            camera.Position = center - direction * distance;
            camera.LookDirection = direction * distance;
        }
    }

    /// <summary>
    /// A model met by a hit test.
    /// </summary>
    public class HitResult
    {
        public Model3D Model { get; set; }
    }

    public static class Viewport3DHelper
    {
        /// <summary>
        /// Hit-tests the viewport at a point and returns the models met, nearest first.
        /// </summary>
        public static IEnumerable<HitResult> FindHits(this Viewport3D viewport, Point position)
        {
            List<HitResult> result = new List<HitResult>();
            VisualTreeHelper.HitTest(viewport, null, hit =>
            {
                RayHitTestResult rayHit = hit as RayHitTestResult;
                if (rayHit != null)
                    result.Add(new HitResult { Model = rayHit.ModelHit });
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(position));
            return result;
        }

        /// <summary>
        /// Renders the viewport to a bitmap and saves it as JPEG for a .jpg name, else as PNG.
        /// </summary>
        public static void Export(Viewport3D viewport, string fileName)
        {
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Max(1, viewport.ActualWidth), (int)Math.Max(1, viewport.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(viewport);
            BitmapEncoder encoder = Path.GetExtension(fileName).Equals(".jpg", StringComparison.OrdinalIgnoreCase) ? (BitmapEncoder)new JpegBitmapEncoder() : new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(fileName))
                encoder.Save(stream);
        }
    }
}
