/*
 * Tree node contract exposing only a read-only display name.
 */
namespace Alrano.Utilities.Interfaces {
    public interface IReflectionTreeNode {
        string DisplayName { get; }
    }
}
