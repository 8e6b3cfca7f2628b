/*
 * Holds one numeric value with two flags, sample status and update enable; a new instance starts
 * with the value at -60 and both flags true.
 */
using System;

namespace JSD100MALib.Model
{
	public class AutoEQData
	{
        private double _Value;
        private Boolean _sampleStatus;
        private Boolean _updateEnable;

		
		public AutoEQData()
		{
			_Value = -60;
            _sampleStatus = true;
            _updateEnable = true;
		}

        public double Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public Boolean SampleStatus
        {
            get { return _sampleStatus; }
            set { _sampleStatus = value; }
        }

        public Boolean UpdateEnable
        {
            get { return _updateEnable; }
            set { _updateEnable = value; }
        }

	}
}
