using System;
using System.Windows.Markup;

namespace JSD100MA
{
	/// <summary>
	///    Markup extension that looks up a string in the application resources.
	/// </summary>
	public class ResourceStringExtension : MarkupExtension
	{
		private readonly String _resourceKey;
		
		public ResourceStringExtension(String resourceKey)
		{
			_resourceKey = resourceKey;
		}

		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			return Properties.Resources.ResourceManager.GetString(_resourceKey);
		}
	}
}
