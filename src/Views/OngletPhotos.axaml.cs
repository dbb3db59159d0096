using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Onglet Photos d'une fiche — l'unité d'onglet réutilisée là où GestPhotos l'offrait.
/// </summary>
public partial class OngletPhotos : OngletFiche
{
    /// <summary>
    /// Enables dropping files on the tab; every drag is checked by Depot and Deposer, and only
    /// accepted while the view model is not read-only.
    /// </summary>
    public OngletPhotos()
    {
        InitializeComponent();
        DragDrop.SetAllowDrop(this, true);
        AddHandler(DragDrop.DragOverEvent, Depot);
        AddHandler(DragDrop.DropEvent, Deposer);
    }

    /// <summary>
    /// Les chemins de fichiers portés par un drag, observables.
    /// </summary>
    private static List<string> Fichiers(DragEventArgs e) =>
        [.. (e.DataTransfer.TryGetFiles() ?? [])
            .Select(f => f.TryGetLocalPath())
            .OfType<string>()];

    /// <summary>
    /// Les fichiers dont le format est pronable — <c>null</c> s'il n'y en a aucun. Le test est
    /// celui de l'ajout, faisant foi : un glisser de fiches ou de texte porte une image parfois,
    /// jamais d'extension pronable.
    /// </summary>
    public static IReadOnlyList<string>? APrendre(IReadOnlyList<string> fichiers) =>
        fichiers.Any(c => PhotoLigne.Format(c) is not null) ? fichiers : null;

    private void Depot(object? sender, DragEventArgs e)
    {
        // Re-reads the dragged files on each DragOver; leaving Handled unset when nothing is
        // accepted keeps the default no-drop cursor.
        if (APrendre(Fichiers(e)) is not null && DataContext is PhotosViewModel { LectureSeule: false })
        {
            e.DragEffects = DragDropEffects.Copy;
            e.Handled = true;
        }
    }

    private async void Deposer(object? sender, DragEventArgs e)
    {
        // The check repeats Depot's, since the drop can arrive after the view model turned
        // read-only or changed.
        if (APrendre(Fichiers(e)) is not { } fichiers || DataContext is not PhotosViewModel { LectureSeule: false } vm)
        {
            return;
        }

        // Handled is set before the await, since an async void handler returns to the event system
        // at its first await.
        e.Handled = true;
        // The whole list is passed, unsupported files included, as APrendre returns it untouched
        // once one file has a known format.
        await vm.AjouterFichiersCommand.ExecuteAsync(fichiers);
    }

    private void Voir(object? sender, TappedEventArgs e)
    {
        // The double-click source is the inner element tapped, whose DataContext is the Photo of
        // its cell; a tap on empty space finds none and opens nothing.
        if (DataContext is PhotosViewModel vm && (e.Source as Control)?.DataContext is Photo photo)
        {
            vm.VoirCommand.Execute(photo);
        }
    }
}
