/*
 * Avalonia view deriving from OngletFiche whose constructor only loads its AXAML markup.
 */
using Avalonia.Controls;
using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

public partial class OngletResponsableSuivi : OngletFiche {
	public OngletResponsableSuivi() {
		InitializeComponent();
	}
}
