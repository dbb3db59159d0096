/*
 * Partial OngletFiche subclass whose constructor only calls InitializeComponent, passing true.
 */
namespace DalsaLix.Views
{
    public partial class OngletSalarieHeures : OngletFiche
    {
        public OngletSalarieHeures()
        {
            InitializeComponent(true);
        }
    }
}
