/*
 * Settings sheet that saves when accepted and closes only if saving succeeds. Otherwise the
 * exception's message is shown in Erreur and the sheet stays open.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using DalsaLix.ViewModels;



namespace DalsaLix.Views;

public partial class ReglagesVue : FeuilleVue
{

    public ReglagesVue() { InitializeComponent(); }

    protected override void Accepter(object sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        try { (DataContext as ReglagesViewModel)?.Enregistrer(); Terminer(true); }
        catch (Exception ex) { Erreur.Text = ex.Message; }
    }
}
