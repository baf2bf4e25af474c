/*
 * Sets or clears the active drop area, which the sender identifies.
 */
namespace Alrano.Utilities.Interfaces {
    public interface IHighlightHandler {
        void ClearActiveDropArea(object sender);
        void SetActiveDropArea(object sender);
    }
}
