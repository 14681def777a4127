/*
 * Holds bindable progress state: visibility, minimum, maximum, current value and a text message.
 * Setting Current, MinValue or MaxValue also raises PersentMessage, because that text is computed
 * from all three.
 */
using GalaSoft.MvvmLight;

namespace RenveLix.ViewModel
{
    public class ProgressObject : ViewModelBase
    {

        private bool _processVisiable;

        /// <summary>
        /// 进度条是否可成
        /// </summary>
        public bool ProcessVisiable
        {
            get { return _processVisiable; }
            set
            {
                _processVisiable = value;
                RaisePropertyChanged("ProcessVisiable");
            }
        }

        /// <summary>
        /// Starts at 100 and MinValue at 0, so Current reads directly as a percentage until the
        /// range changes.
        /// </summary>
        private float _maxValue = 100;
        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                RaisePropertyChanged("MaxValue");
                RaisePropertyChanged("PersentMessage");
            }
        }
        private float _minValue;
        public float MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                RaisePropertyChanged("MinValue");
                RaisePropertyChanged("PersentMessage");
            }
        }

        private float _current;
        public float Current
        {
            get { return _current; }
            set
            {
                _current = value;
                RaisePropertyChanged("Current");
                RaisePropertyChanged("PersentMessage");
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; RaisePropertyChanged("Message"); }
        }


        public string PersentMessage
        {
            // Computed as Current / (MaxValue - MinValue) * 100 with one decimal. For example, 0,
            // 200 and 50 give "25.0%". Current is not offset by MinValue, so 10, 110 and 60 give
            // "60.0%". Equal bounds do not throw, because float division yields infinity or NaN.
            get { return ((Current) / (MaxValue - MinValue)*100).ToString("0.0") + "%"; }
        }




    }
}
