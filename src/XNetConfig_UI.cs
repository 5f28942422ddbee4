/*
 * Declares interfaces for moving values between UI and data objects and for checked bound values.
 */
namespace XNetSocketClient
{
    interface IUIDataConv
    {
        void UIToData(object data);
        void DataToUI(object data);
    }

    interface BindObj
    {
        bool Check(object value);
        object Value { get; set; }
    }
}
