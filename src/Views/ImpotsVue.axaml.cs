/*
 * Avalonia view code-behind that only loads its markup during construction.
 */
namespace DalsaLix.Views
{
    public partial class ImpotsVue : FicheVue
    {
        public ImpotsVue()
        {
            // Named controls from the markup exist only after this call.
            InitializeComponent();
        }
    }
}
