// Stand-in for the scale maker's SDK: the event arguments of the scale and its display.
using System;

namespace EPELSA
{
    public class RefreshEventArgs : EventArgs
    {
        public RefreshEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; private set; }
    }

    public class SaleCompletedEventArgs : EventArgs
    {
        public SaleCompletedEventArgs(SaleResult saleResult)
        {
            SaleResult = saleResult;
        }

        public SaleResult SaleResult { get; private set; }
    }

    public class InitializationCompletedEventArgs : EventArgs
    {
        public InitializationCompletedEventArgs(ResultFunction result)
        {
            Result = result;
        }

        public ResultFunction Result { get; private set; }
    }

    public class DisplayClickEventArgs : EventArgs
    {
        public DisplayClickEventArgs(DisplayPart part)
        {
            Part = part;
        }

        public DisplayPart Part { get; private set; }
    }

    public class TestLocalConnectionCompletedEventArgs : EventArgs
    {
        public TestLocalConnectionCompletedEventArgs(bool ok)
        {
            Ok = ok;
        }

        public bool Ok { get; private set; }
    }
}
