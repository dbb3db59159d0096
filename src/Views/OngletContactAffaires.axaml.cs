using Avalonia.Controls;
using Avalonia.Input;
using DalsaLix.Models;
using DalsaLix.ViewModels;
using System;

namespace DalsaLix.Views;

/// <summary>
/// Onglet "Affaires" d'une fiche Contact. Vue 100 % minimale : grille des affaires liées au contact.
/// Double-clic d'une ligne → OuvrirLigne (ouverture de l'affaire). Aucune logique.
/// </summary>
public partial class OngletContactAffaires : OngletFiche
{
    /// <summary>
    /// Loads the XAML grid; its DoubleTapped handler OuvrirLigne must be reachable from this class
    /// or OngletFiche.
    /// </summary>
    public OngletContactAffaires()
        => InitializeComponent();
}
