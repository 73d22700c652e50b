using System.Collections.Generic;
using Pdf.Internal;

namespace VELTELIX.Pdf.Drawing
{
    /// <summary>
    /// The kind of a colour space.
    /// </summary>
    public enum PdfColorSpaceType
    {
        DeviceGray,
        DeviceRGB,
        DeviceCMYK,
        Named,
    }

    /// <summary>
    /// A colour space (the operand of the CS / cs operators).
    /// </summary>
    public abstract class PdfColorSpace
    {
        private string name;

        protected PdfColorSpace(string name)
        {
            this.name = name;
        }

        public abstract PdfColorSpaceType Type { get; }

        // Number of colour components; 0 if not known.
        public abstract int ComponentCount { get; }

        // The resource name of a named colour space, null for device colour spaces.
        public string GetName()
        {
            return this.name;
        }

        internal static PdfColorSpace Create(List<PdfObject2> operands, ResourceManager resources)
        {
            if (operands.Count == 0) return new DeviceGray();
            string value = operands[operands.Count - 1].ToString();
            if (value.StartsWith("/")) value = value.Substring(1);
            switch (value)
            {
                case "DeviceGray":
                case "G":
                    return new DeviceGray();
                case "DeviceRGB":
                case "RGB":
                    return new DeviceRGB();
                case "DeviceCMYK":
                case "CMYK":
                    return new DeviceCMYK();
                default:
                    return new NamedColorSpace(value);
            }
        }

        public class DeviceGray : PdfColorSpace
        {
            public DeviceGray() : base(null) { }
            public override PdfColorSpaceType Type { get { return PdfColorSpaceType.DeviceGray; } }
            public override int ComponentCount { get { return 1; } }
        }

        public class DeviceRGB : PdfColorSpace
        {
            public DeviceRGB() : base(null) { }
            public override PdfColorSpaceType Type { get { return PdfColorSpaceType.DeviceRGB; } }
            public override int ComponentCount { get { return 3; } }
        }

        public class DeviceCMYK : PdfColorSpace
        {
            public DeviceCMYK() : base(null) { }
            public override PdfColorSpaceType Type { get { return PdfColorSpaceType.DeviceCMYK; } }
            public override int ComponentCount { get { return 4; } }
        }

        // A colour space named in the page resources (ICCBased, Separation, Pattern ...).
        public class NamedColorSpace : PdfColorSpace
        {
            public NamedColorSpace(string name) : base(name) { }
            public override PdfColorSpaceType Type { get { return PdfColorSpaceType.Named; } }
            public override int ComponentCount { get { return 0; } }
        }
    }
}
