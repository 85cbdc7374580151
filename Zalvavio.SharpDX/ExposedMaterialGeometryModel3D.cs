using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Utilities;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Zalvavio.SharpDX
{
    public abstract class ExposedMaterialGeometryModel3D : MaterialGeometryModel3D
    {
        /// <summary>
        /// Element size is the byte size of one HoverableGeometryModel3DVertex, the way the index
        /// buffer uses sizeof(int).
        /// </summary>
        protected readonly ImmutableBufferProxy<HoverableGeometryModel3DVertex> _vertexBuffer = new ImmutableBufferProxy<HoverableGeometryModel3DVertex>(HoverableGeometryModel3DVertex.SizeInBytes, BindFlags.VertexBuffer);
        /// <summary>
        /// Indices are 32-bit ints.
        /// </summary>
        protected readonly ImmutableBufferProxy<int> _indexBuffer = new ImmutableBufferProxy<int>(sizeof(int), BindFlags.IndexBuffer);
        protected ExposedMaterialGeometryModel3D() : base() { }

        /// <summary>
        /// Rendering is on until a caller turns it off.
        /// </summary>
        private bool _isRendering = true;
        private int _Index;
        private string _Name; // corresponds to the label of the entity
        private double? _OriginalElevation;
        private double? _area;
        /// <summary>
        /// Raised by the Transform, IsRendering, Name, OriginalElevation, Area, IsMouseHovering and
        /// IsSelected setters. Index, Poly, triangulated, the related-entity members and Identifier
        /// change without notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private List<Point3D[]> _poly;
        private bool _triangulated;
        private bool _isMouseHovering;
        private bool _isSelected;

        //EXTERNAL ENTITY
        private int? _relatedProductEntityLabel;
        /// <summary>
        /// Set independently of RelatedProductEntityLabel. Nothing here keeps the two consistent,
        /// and either may be null.
        /// </summary>
        private HelixToolkit.Wpf.SharpDX.GeometryModel3D _relatedEntity;
        public int Identifier;


        /// <summary>
        /// Only assignments through this property raise PropertyChanged. A binding or animation
        /// that writes TransformProperty goes through SetValue directly and raises nothing here.
        /// </summary>
        public System.Windows.Media.Media3D.Transform3D Transform
        {
            get
            {
                return (Transform3D)GetValue(TransformProperty);
            }
            set
            {
                SetValue(TransformProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Transform"));
            }
        }

        public bool IsRendering
        {
            get { return _isRendering; }
            // Every assignment notifies, even when the value is unchanged. The same holds for the
            // other notifying setters.
            set
            {
                _isRendering = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRendering"));
            }
        }

        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }
        public double? OriginalElevation
        {
            get
            {
                return _OriginalElevation;
            }
            set
            {
                _OriginalElevation = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OriginalElevation"));
            }
        }
        public double? Area
        {
            get
            {
                return _area;
            }
            set
            {
                _area = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Area"));
            }
        }

        public List<Point3D[]> Poly
        {
            get
            {
                return _poly;
            }
            // Stores the caller's list itself, not a copy. Later edits to that list or its arrays
            // show through here without any notification.
            set
            {
                _poly = value;
            }
        }
        public bool triangulated
        {
            get
            {
                return _triangulated;
            }
            set
            {
                _triangulated = value;
            }
        }
        public bool IsMouseHovering
        {
            get { return _isMouseHovering; }
            set
            {
                _isMouseHovering = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsMouseHovering"));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public int? RelatedProductEntityLabel
        {
            get { return _relatedProductEntityLabel; }
            set
            {
                _relatedProductEntityLabel = value;
            }
        }
        public HelixToolkit.Wpf.SharpDX.GeometryModel3D RelatedEntity
        {
            get { return _relatedEntity; }
            set
            {
                _relatedEntity = value;
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance has instances.  Use for testing and debugging.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has instances; otherwise, <c>false</c>.
        /// </value>
        public bool HasInstances { get { return hasInstances; } }
        /// <summary>
        /// Gets the effect technique.  Use for testing and debugging.
        /// </summary>
        /// <value>
        /// The effect technique.
        /// </value>
        public EffectTechnique EffectTechnique
        {
            get
            {
                return effectTechnique;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance has shadow map.  Use for testing and debugging.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has shadow map; otherwise, <c>false</c>.
        /// </value>
        public bool HasShadowMap
        {
            get { return hasShadowMap; }
        }
        /// <summary>
        /// Gets the effect material.  Use for testing and debugging.
        /// </summary>
        /// <value>
        /// The effect material.
        /// </value>
        public EffectMaterialVariables EffectMaterial { get { return effectMaterial; } }
        /// <summary>
        /// Gets the raster state.  Use for testing and debugging.
        /// </summary>
        /// <value>
        /// The raster state.
        /// </value>
        public RasterizerState RasterizerState { get { return RasterState; } }
        /// <summary>
        /// Gets the effect transforms.  Use for testing and debugging.
        /// </summary>
        /// <value>
        /// The effect transforms.
        /// </value>
        public EffectTransformVariables TransformVariables { get { return EffectTransforms; } }
        /// <summary>
        /// Gets the vertex layout.  Use for testing and debugging.
        /// </summary>
        /// <value>
        /// The vertex layout.
        /// </value>
        public InputLayout VertexLayout { get { return vertexLayout; } }
        /// <summary>
        /// Gets the vertex buffer.
        /// </summary>
        /// <value>
        /// The vertex buffer.
        /// </value>
        public override IBufferProxy VertexBuffer
        {
            // Both buffers are readonly fields, so each property returns the same object for the
            // life of the model.
            get { return _vertexBuffer; }
        }
        /// <summary>
        /// Gets the index buffer.
        /// </summary>
        /// <value>
        /// The index buffer.
        /// </value>
        public override IBufferProxy IndexBuffer
        {
            get { return _indexBuffer; }
        }
        /// <summary>
        /// Each subclass must supply its own raster state, buffer creation, hit test and rendering.
        /// These replace the base model's versions.
        /// </summary>
        protected abstract override RasterizerState CreateRasterState();
        protected abstract override void OnCreateGeometryBuffers();
        protected abstract override bool OnHitTest(IRenderMatrices context, Ray rayWS, ref List<HitTestResult> hits);
        protected abstract override void OnRender(RenderContext context);
    }
}
