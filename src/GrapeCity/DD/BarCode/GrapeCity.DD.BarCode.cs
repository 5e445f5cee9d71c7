using System.Drawing;
using System.Runtime.Serialization;

namespace GrapeCity.DD.BarCode
{
    /// <summary>
    /// Represents a barcode that can be drawn to a metafile.
    /// </summary>
    public interface IBarCode
    {
        /// <summary>
        /// The interface exposes the data to encode together with the size, rotation, colors, check
        /// digit and caption settings used by CreateMetafile.
        /// </summary>
        string Value { get; set; }
        SizeF Size { get; set; }
        /// <summary>
        /// Rotate is a plain int, so nothing in the type itself limits it to the angles in
        /// RotationAngle.
        /// </summary>
        int Rotate { get; set; }
        Color ForeColor { get; set; }
        Color BackColor { get; set; }
        bool CheckDigit { get; set; }
        bool ShowMessage { get; set; }
        string MessageString { get; set; }
        Font MessageFont { get; set; }
        /// <summary>
        /// Read-only, so symbology options are changed through the returned object rather than
        /// replaced.
        /// </summary>
        IBarCodeOptions Options { get; }
        Image CreateMetafile();
    }

    /// <summary>
    /// Represents symbology-specific barcode options.
    /// </summary>
    public interface IBarCodeOptions : ISerializable
    {
        /// <summary>
        /// The serialization members inherited from ISerializable are the only members beyond this
        /// one.
        /// </summary>
        void Dummy();
    }

    /// <summary>
    /// Represents an object notified of property value changes.
    /// </summary>
    public interface INotify
    {
        /// <summary>
        /// Receives the name of the property that changed and the object that raised the change.
        /// </summary>
        void ChangeValue(string propName, object sender);
    }
}
