using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DalsaLix.Views
{
    public class OngletAffaireIdentite : OngletFiche
    {
        public OngletAffaireIdentite()
        {
            InitializeComponent(true);
        }

        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.2.0.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
