namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Design-time editor of image properties: picks an image file.
	/// </summary>
	internal class ImageEditor : System.Drawing.Design.ImageEditor
	{
	}
}
