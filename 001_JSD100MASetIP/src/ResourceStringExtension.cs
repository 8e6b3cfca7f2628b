/*
 * XAML markup extension that takes a resource key written in markup and returns the matching
 * localized string from the project's resource manager when the property value is requested.
 */
namespace JSD100MASetIP
{
    using System;
    using System.Windows.Markup;

    public class ResourceStringExtension : MarkupExtension
    {
        private readonly String _resourceKey;

        public ResourceStringExtension(String resourceKey)
        {
            this._resourceKey = resourceKey;
        }

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return global::JSD100MASetIP.Properties.Resources.ResourceManager.GetString(this._resourceKey);
        }
    }
}
