/*
 * Builds the MAUI host with App as its application, which callers resolve through IApplication.
 */
namespace SolsaLin
{
    public static class MauiProgram
    {
        // Pornirea aplicației, apelată de telefon
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            return builder.Build();
        }
    }
}
