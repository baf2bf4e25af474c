/*
 * Pairs an Id with a Priority; it holds no logic.
 */
namespace Alrano.CanCom.AmplifierIOModule
{
    class InputTracker
    {
        public int Priority { get; set; }
        public int Id { get; set; }
    }
}
