using Avalonia.Controls;

namespace DalsaLix.Views;

public partial class AffectationsVue : FeuilleVue { public AffectationsVue() { InitializeComponent(); } }
