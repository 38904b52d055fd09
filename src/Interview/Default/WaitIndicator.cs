/*
 * Holds one flag that a bound busy indicator shows or hides. Setting a new value stores it and
 * raises PropertyChanged with the property's name, and setting the same value again raises
 * nothing.
 */
using System.ComponentModel;

namespace Interview.Default
{
    /// <summary>
    /// 대기 표시 뷰모델: dx:WaitIndicator 의 DeferedVisibility 가 IsWaitIndicatorVisible 에 바인딩된다.
    /// </summary>
    public class WaitIndicator : INotifyPropertyChanged
    {
        private bool _isWaitIndicatorVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsWaitIndicatorVisible
        {
            get { return _isWaitIndicatorVisible; }
            set
            {
                if (_isWaitIndicatorVisible == value)
                {
                    return;
                }

                _isWaitIndicatorVisible = value;
                // Copying the handler first means a subscriber removed between the null check and
                // the call cannot cause a call on null.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(nameof(IsWaitIndicatorVisible)));
                }
            }
        }
    }
}
