using System;
using System.Drawing;
using Pdf.Internal;

namespace VELTELIX.Pdf.Acm
{
    /// <summary>
    /// Indicates the amount of blank space automatically added inside an AcmBlock's borders.
    /// </summary>
    public class AcmPadding : ICloneable
    {
        private bool _m_bIsEmpty;
        private float _m_fLeft;
        private float _m_fTop;
        private float _m_fRight;
        private float _m_fBottom;

        /// <summary>
        /// Creates a AcmPadding object with no spaces around the contents.
        /// </summary>
        public AcmPadding()
        {
            _m_bIsEmpty = true;
        }

        /// <summary>
        /// Creates a AcmPadding object with spaces added around all sides of the contents.
        /// </summary>
        public AcmPadding(float all) 
        { 
            this.All=all; 
            _m_bIsEmpty = false; 
        }

        /// <summary>
        /// Creates a AcmPadding object that indicates space before and after the contents horizontally and vertically.
        /// </summary>
        public AcmPadding(float left, float top, float right, float bottom)
        {
            _m_fLeft=left;
             _m_fTop=top;
             _m_fRight=right;
             _m_fBottom=bottom;
             _m_bIsEmpty=false;
        }

        /// <summary>
        /// Gets or sets the extra space to add to an AcmBlock on its left side.
        /// </summary>
        public float Left
        {
            get { return _m_fLeft; }
            set { _m_fLeft = value; _m_bIsEmpty = false; }
        }

        /// <summary>
        /// Gets or sets the extra space to add to an AcmBlock on its top side.
        /// </summary>
        public float Top
        {
            get { return _m_fTop; }
            set { _m_fTop = value; _m_bIsEmpty = false; }
        }
        
        /// <summary>
        /// Gets or sets the extra space to add to an AcmBlock on its right side.
        /// </summary>
        public float Right
        {
            get { return _m_fRight; }
            set { _m_fRight = value; _m_bIsEmpty = false; }
        }

        /// <summary>
        /// Gets or sets the extra space to add to an AcmBlock on its bottom side.
        /// </summary>
        public float Bottom
        {
            get { return _m_fBottom; }
            set { _m_fBottom = value; _m_bIsEmpty = false; }
        }

        /// <summary>
        /// Sets a single padding value to the top, left, bottom and right sides.
        /// </summary>
        public float All
        {
            get
            {
                if (_m_fLeft == _m_fTop && _m_fTop == _m_fRight && _m_fRight == _m_fBottom)
                    return _m_fLeft;
                return 0;
            }
            set
            {
                _m_fBottom = _m_fRight = _m_fTop = _m_fLeft = value;
                _m_bIsEmpty = false;
            }
        }

        /// <summary>
        /// Gets the total space added to an AcmBlock horizontally.
        /// </summary>
        public float Horizontal
        {
            get
            {
                return _m_fLeft + _m_fRight;
            }
        }

        /// <summary>
        /// Gets the total space added to an AcmBlock vertically.
        /// </summary>
        public float Vertical
        {
            get
            {
                return _m_fTop + _m_fBottom;
            }
        }

        /// <summary>
        /// Adds two AcmPadding objects.
        /// </summary>
        public static AcmPadding operator +(AcmPadding x, AcmPadding y)
        {
            if (x == null)
                x = new AcmPadding();
            if (y == null)
                y = new AcmPadding();
            return new AcmPadding(x._m_fLeft + y._m_fLeft, x._m_fTop + y._m_fTop, x._m_fRight + y._m_fRight, x._m_fBottom + y._m_fBottom);
        }

        /// <summary>
        /// Subtracts an AcmPadding from another.
        /// </summary>
        public static AcmPadding operator -(AcmPadding x, AcmPadding y)
        {
            if (x == null)
                x= new AcmPadding();
            if (y == null)
                y = new AcmPadding();
            return new AcmPadding(x._m_fLeft - y._m_fLeft, x._m_fTop - y._m_fTop, x._m_fRight - y._m_fRight, x._m_fBottom - y._m_fBottom);
        }

        /// <summary>
        /// Amplifies an AcmPadding with the specified factor.
        /// </summary>
        public static AcmPadding operator *(AcmPadding x, float factor)
        {
            if (x == null)
                x = new AcmPadding();
            return new AcmPadding(x._m_fLeft * factor, x._m_fTop * factor, x._m_fRight * factor, x._m_fBottom * factor);
        }

        internal RectangleF GetContentBounds(RectangleF rect)
        {
            return new RectangleF(rect.X + _m_fLeft, rect.Y + _m_fTop, rect.Width - this.Horizontal, rect.Height - this.Vertical);
        }

        /// <summary>
        /// Indicates whether this object has been initialized with any values.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _m_bIsEmpty;
            }
        }

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        public object Clone()
        {
            AcmPadding clone = new AcmPadding();
            clone._m_fLeft = _m_fLeft;
            clone._m_fTop = _m_fTop;
            clone._m_fRight = _m_fRight;
            clone._m_fBottom = _m_fBottom;
            clone._m_bIsEmpty = _m_bIsEmpty;
            return clone;
        }

        static readonly FloatConverter2 FLeft = new FloatConverter2("Left");
        static readonly FloatConverter2 FTop = new FloatConverter2("Top");
        static readonly FloatConverter2 FRight = new FloatConverter2("Right");
        static readonly FloatConverter2 FBottom = new FloatConverter2("Bottom");

        internal void SetNamedValue(string prop, object value)
        {
            if (prop == "Left") { this.Left = (float)FLeft.Convert(value); }
            else if (prop == "Top") { this.Top = (float)FTop.Convert(value);  }
            else if (prop == "Right") { this.Right = (float)FRight.Convert(value);  }
            else if (prop == "Bottom") { this.Bottom = (float)FBottom.Convert(value); }
            else AcmContent.ThrowInvalidPropName(prop);
        }
    }
}
