namespace DalsaLix.Views {
    
    
    /// <summary>
    /// Fenêtre catalogue des commandes fournisseurs.
    ///
    /// <para>Toute la saisie est dans le <see cref="VoletDetail"/> (panneau latéral), poussant
    /// le tableau ; les factures/réglements/PDF sont des sections internes de ce volet.</para>
    /// </summary>
    public partial class CommandesFournisseursVue : FicheVue {
        public CommandesFournisseursVue() {
            // Loads the XAML; its compiled bindings expect a CommandesFournisseursViewModel as
            // DataContext, so another type breaks the bindings.
            this.InitializeComponent();
        }
    }
}
