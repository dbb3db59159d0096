namespace DalsaLix.Views;

public partial class OngletInterlocuteurs : OngletFiche
{
    public OngletInterlocuteurs()
    {
        this.InitializeComponent();
    }
}
