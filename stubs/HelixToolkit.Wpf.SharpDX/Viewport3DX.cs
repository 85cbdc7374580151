// Stands in for HelixToolkit.Wpf.SharpDX's Viewport3DX, its cameras, camera controller and MSAA levels: the view
// keeps its camera and display switches as state and moves the camera as asked; nothing is drawn.
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf.SharpDX
{
    public enum MSAALevel
    {
        Disable,
        Two,
        Four,
        Eight,
        Maximum
    }

    public abstract class Camera
    {
        private Point3D _position;
        private Vector3D _lookDirection = new Vector3D(0, 0, -1);
        private Vector3D _upDirection = new Vector3D(0, 0, 1);

        public event EventHandler Changed;

        public Point3D Position { get => _position; set { _position = value; OnChanged(); } }
        public Vector3D LookDirection { get => _lookDirection; set { _lookDirection = value; OnChanged(); } }
        public Vector3D UpDirection { get => _upDirection; set { _upDirection = value; OnChanged(); } }

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PerspectiveCamera : Camera
    {
        private double _fieldOfView = 45;

        public double FieldOfView { get => _fieldOfView; set { _fieldOfView = value; OnChanged(); } }
    }

    public class OrthographicCamera : Camera
    {
        private double _width = 10;

        public double Width { get => _width; set { _width = value; OnChanged(); } }
    }

    public class CameraController
    {
        private readonly Viewport3DX _viewport;

        public CameraController(Viewport3DX viewport)
        {
            _viewport = viewport;
        }

        public void ResetCameraUpDirection()
        {
            _viewport.Camera.UpDirection = _viewport.ModelUpDirection;
        }

        /// <summary>
        /// Turns the camera to look along lookDirection at the same target from the same distance, with upDirection
        /// as up. Nothing is drawn, so the move takes effect at once instead of over animationTime milliseconds.
        /// </summary>
        public void ChangeDirection(Vector3D lookDirection, Vector3D upDirection, double animationTime)
        {
            var camera = _viewport.Camera;
            var target = camera.Position + camera.LookDirection;
            lookDirection.Normalize();
            lookDirection *= camera.LookDirection.Length;
            camera.Position = target - lookDirection;
            camera.LookDirection = lookDirection;
            camera.UpDirection = upDirection;
        }
    }

    public class Viewport3DX : ItemsControl
    {
        private Camera _camera = new PerspectiveCamera();

        public Viewport3DX()
        {
            CameraController = new CameraController(this);
        }

        public Camera Camera => _camera;
        public CameraController CameraController { get; }
        /// <summary>The model's up direction; the program's views take Z as up.</summary>
        public Vector3D ModelUpDirection { get; } = new Vector3D(0, 0, 1);
        public bool ShowCoordinateSystem { get; set; }
        public bool ShowViewCube { get; set; } = true;
        public MSAALevel MSAA { get; set; }
        public RenderContext RenderContext { get; }

        /// <summary>
        /// Whether the camera is orthographic; switching puts a camera of the other kind in place at the same
        /// position, look and up directions.
        /// </summary>
        public bool Orthographic
        {
            get => _camera is OrthographicCamera;
            set
            {
                if (value == Orthographic)
                    return;
                var camera = value ? (Camera)new OrthographicCamera() : new PerspectiveCamera();
                camera.Position = _camera.Position;
                camera.LookDirection = _camera.LookDirection;
                camera.UpDirection = _camera.UpDirection;
                _camera = camera;
            }
        }

        /// <summary>
        /// Turns the camera round its target: dx degrees about the up direction (positive turns right) and dy degrees
        /// about the camera's right axis (positive turns down). Nothing is drawn, so there is no spin-down.
        /// </summary>
        public void AddRotateForce(double dx, double dy)
        {
            var target = _camera.Position + _camera.LookDirection;
            var right = Vector3D.CrossProduct(_camera.LookDirection, _camera.UpDirection);
            var rotation = new RotateTransform3D(new AxisAngleRotation3D(_camera.UpDirection, -dx)).Value
                * new RotateTransform3D(new AxisAngleRotation3D(right, -dy)).Value;
            var lookDirection = rotation.Transform(_camera.LookDirection);
            _camera.UpDirection = rotation.Transform(_camera.UpDirection);
            _camera.Position = target - lookDirection;
            _camera.LookDirection = lookDirection;
        }
    }
}
