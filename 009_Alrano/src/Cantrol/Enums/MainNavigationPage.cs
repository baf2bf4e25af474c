/*
 * Three main pages, numbered 0 to 2: Welcome, ChooseHardware, Program.
 */
namespace Alrano.Cantrol.Enums
{
    public enum MainNavigationPage
    {
        Welcome,
        ChooseHardware,
        Program,
    }
}
