/*
 * Builds the single app window, with a NavigationPage whose first page is MainPage.
 */
namespace SolsaLin
{
    public class App : Application
    {
        // Fereastra aplicației: MainPage într-o NavigationPage
        protected override Window CreateWindow(IActivationState? activationState)
        {
            return new Window(new NavigationPage(new MainPage()));
        }
    }
}
