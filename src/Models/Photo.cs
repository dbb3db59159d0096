using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.Models;

/// <summary>
/// Une photo rattachée à un propriétaire, avec ses métadonnées (date
/// de prise, qui l'a ajoutée) ; <see cref="Miniature"/> sert à
/// l'affichage rapide de la grille, sans relire le fichier original.
/// </summary>
public partial class Photo : ObservableObject
{
    public int Id { get; set; }
    public Proprietaire Proprietaire { get; set; }
    public int ProprietaireId { get; set; }

    [ObservableProperty] private string annotation = "";
    /// <summary>
    /// Image format, "jpeg" unless set otherwise.
    /// </summary>
    public string Format { get; set; } = "jpeg";
    public DateTime PriseLe { get; set; }
    public string AjouteePar { get; set; } = "";
    public string Provenance { get; set; } = "";

    /// <summary>Miniature rangée pour l'affichage rapide.</summary>
    public byte[] Miniature { get; set; } = [];

    [ObservableProperty] private bool imprimable;
}
