/*
 * Holds one value along with a curve value and that curve's upper and lower limits, and raises
 * PropertyChanged with the property's name whenever one of the four changes, so bound views can
 * refresh.
 */
using System.ComponentModel;

namespace JSD100MALib.Model {
	public class RTAData : INotifyPropertyChanged {
		private double _value;
        private double _curveValue;
        private double _curveUpperLimit;
        private double _curveLowerLimit;

		public RTAData(double val, double curveValue, double curveUpper, double curveLower) {
			_value = val;
            _curveValue = curveValue;
            _curveUpperLimit = curveUpper;
            _curveLowerLimit = curveLower;
		}

		/// <summary>
		/// Only _value is set here; the curve value and both limits keep their default of 0.0.
		/// </summary>
		public RTAData() {
			_value = 0.0;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Checking for null first skips the call when nothing has subscribed.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public double Value {
			get { return _value; }
			// Raised only when the new value differs by exact double comparison; since NaN never
			// equals itself, assigning NaN raises the event every time.
			set {
				if (value != _value) {
					_value = value;
					RaisePropertyChanged("Value");
				}
			}
		}

        public double CurveValue {
            get { return _curveValue; }
            set {
                if (value != _curveValue) {
                    _curveValue = value;
                    RaisePropertyChanged("CurveValue");
                }
            }
        }

        public double CurveUpperLimit {
            get { return _curveUpperLimit; }
            set {
                if (value != _curveUpperLimit) {
                    _curveUpperLimit = value;
                    RaisePropertyChanged("CurveUpperLimit");
                }
            }
        }

        public double CurveLowerLimit {
            get { return _curveLowerLimit; }
            set {
                if (value != _curveLowerLimit) {
                    _curveLowerLimit = value;
                    RaisePropertyChanged("CurveLowerLimit");
                }
            }
        }
	}
}
