/*
 * Supplies a DescriptionAttribute whose text is looked up by resource ID in a string resource set
 * of the executing assembly, so descriptions follow the current culture.
 */
using System;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.DD.BarCode
{
	/// <summary>
	/// リソースから説明文を取得する属性です。
	/// </summary>
	[AttributeUsage(AttributeTargets.All & ~AttributeTargets.GenericParameter)]
	internal class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="resID">リソース ID</param>
		public LocalizedDescriptionAttribute(string resID) : base(resID)
		{
			this.resourceId = resID;
		}

		/// <summary>
		/// ローカライズされた説明を取得します。
		/// </summary>
		public override string Description
		{
			get
			{
				// The ResourceManager is created on first use and shared by every instance of the
				// attribute.
				if(resourceManager == null)
				{
					resourceManager = new ResourceManager("DataDynamics.ActiveReports.Resources.Strings",Assembly.GetExecutingAssembly());
				}

				// The lookup uses CurrentCulture. A missing entry gives an empty string, which
				// also replaces the ID that the base constructor stored in DescriptionValue.
				string retVal = resourceManager.GetString(resourceId, CultureInfo.CurrentCulture);
				return base.DescriptionValue = retVal == null ? "" : retVal;
			}
		}
		static private ResourceManager resourceManager = null;
		private readonly string resourceId;
	}
}
