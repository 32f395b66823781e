using System;

namespace TPMSConfigUtility
{
    public class CornerSelectEventArgs : EventArgs
    {
        private int _corner;

        public CornerSelectEventArgs(int corner)
        {
            _corner = corner;
        }

        public int Corner
        {
            get
            {
                return _corner;
            }
        }
    }
}
