namespace DalsaLix.Views;

public partial class OngletDocumentGeneral : OngletFiche
{
}
