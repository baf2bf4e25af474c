namespace Alrano.LightbarDesigner.Interfaces
{
    /// <summary>
    /// Takes the clicks and the rectangle selection made over the items of a view.
    /// </summary>
    public interface IControlManager
    {
        void PreviewMouseLeftButtonDown(object sender);

        void PreviewMouseLeftButtonUp(object sender);

        void SetSelected(object sender, bool value);
    }
}
