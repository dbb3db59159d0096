using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class AjoutHypotheseVue : FeuilleVue { public AjoutHypotheseVue() { InitializeComponent(); } }
