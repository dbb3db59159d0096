/*
 * Avalonia code-behind whose constructor only loads this tab's XAML-defined layout.
 */
namespace DalsaLix.Views
{
    public partial class OngletDocumentPdf : OngletFiche
    {
        public OngletDocumentPdf()
        {
            InitializeComponent(true);
        }
    }
}
