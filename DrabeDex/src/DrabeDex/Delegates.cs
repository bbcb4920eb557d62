/*
 * Declares the event handler delegates for command selection, data-service errors, captured
 * gestures, item selection, keyboard input and selection changes; each takes a sender and its own
 * event-args type.
 */
namespace DrabeDex
{
    public delegate void ComandoSelectedEventHandler(object sender, ComandoSelectedEventArgs e);

    public delegate void DataServiceExceptionEventHandler(object sender, DataServiceExceptionEventArgs e);

    public delegate void GestureCapturedEventHandler(object sender, GestureCapturedEventArgs e);

    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

    public delegate void KeyboardInputEventHandler(object sender, KeyboardInputEventArgs e);

    public delegate void SelectedChangedEventHandler(object sender, SelectedChangedEventArgs e);
}
