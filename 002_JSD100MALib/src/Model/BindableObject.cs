using System;
using System.ComponentModel;

namespace JSD100MALib.Model
{
    /// <summary>
    /// Base of the model classes: raises PropertyChanged for bindings. The handlers are not
    /// serialized with the data file.
    /// </summary>
    [Serializable]
    public class BindableObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
