using System.Drawing;

namespace DataDynamics.ActiveReports.Design
{
	/// <summary>
	/// Represents a design-mode object.
	/// </summary>
	public interface IARControlSite
	{

        /// <summary>
        /// Converts a size to device units, returning whole numbers; use ToDeviceF when fractional
        /// device units must be kept.
        /// </summary>
        Size ToDevice(SizeF size);
        SizeF ToDeviceF(SizeF size);
        /// <summary>
        /// Converts a rectangle to device units; the integer overload returns whole units, while
        /// ToDeviceF keeps the fractional values.
        /// </summary>
        Rectangle ToDevice(RectangleF r);
        RectangleF ToDeviceF(RectangleF r);

        /// <summary>
        /// Gets the modifier value stored under the given name; SetModifier stores it as a short,
        /// so values must fit in 16 bits.
        /// </summary>
        short GetModifier(string name);
        void SetModifier(string name, short val);
        
        /// <summary>
        /// Creates (loads) an instance of dynamically created object from assembly
        /// </summary>
        object LoadDTAssembly(string fullName, string assemblyName, string version, string publicKey);

        /// <summary>
    	/// Gets the width dimmension for control.
    	/// </summary>
		int Width { get; }
	}
}
