namespace DalsaLix.Views;

/// <summary>
/// Conditions du document (et leur traduction) et notes internes ; le contexte porte le
/// DocumentViewModel.
/// </summary>
public partial class OngletDocumentConditions : OngletFiche
{
    /// <summary>
    /// Layout and bindings live in the AXAML; this only loads them.
    /// </summary>
    public OngletDocumentConditions() => InitializeComponent();
}
