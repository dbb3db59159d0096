/*
 * Builds the review list of emails imported in the background that the user has not yet seen, one
 * row per received PDF. Rafraichir loads the unseen imports for the current company, remembers
 * their ids, and flattens each import into rows through LignesDe. Each row is tied to the record
 * the PDF produced when that record can be found. MarquerVus later marks exactly the ids captured
 * at the last refresh, so Rafraichir must run before it.
 */
using System.Collections.Generic;
using System.Linq;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>
/// Bilan des emails reçus pendant que l'application tournait. Chaque ligne est un PDF reçu :
/// ce qu'il est devenu, ou pourquoi il n'a pas été retenu.
/// </summary>
public partial class ImportsEmailViewModel : ViewModelBase
{
    public override string Titre => T.Iem_Titre;

    [ObservableProperty] private List<Ligne> lignes = new();

    /// <summary>Les messages non vus au moment du dernier rafraîchissement.</summary>
    private List<int> ids = new();

    public override void Rafraichir()
    {
        var imports = Stockage.ImportsNonVus(Donnees.SocieteId);
        // Ids are captured here rather than re-read in MarquerVus, so that messages arriving after
        // this refresh stay unseen until they have been displayed.
        ids = imports.Select(i => i.Id).ToList();
        Lignes = imports.SelectMany(LignesDe).ToList();
        base.Rafraichir();
    }

    private static IEnumerable<Ligne> LignesDe(ImportEmail i)
    {
        var recu = i.RecuLe.ToLocalTime();

        // A refused message with an empty bilan yields no row at all, while one with entries
        // yields a single alert row instead of one row per PDF.
        if (i.Statut == "refuse")
            return i.Bilan.Count == 0
                ? System.Array.Empty<Ligne>()
                : new[] { new Ligne(recu, "", "", T.Iem_Refuse, "", null, true) };

        if (i.Statut == "erreur")
            return new[] { new Ligne(recu, "", "", T.Iem_Erreur, "", null, true) };

        // A message that was processed but contained no PDF still gets one row, without the alert
        // flag, so the user can see it was received.
        if (i.Bilan.Count == 0)
            return new[] { new Ligne(recu, "", "", T.Iem_AucunPdf, "", null, false) };

        return i.Bilan.Select(l =>
        {
            object? fiche = null;
            // The type selects which collection to search, and any type not listed falls back to
            // Documents. If the id matches nothing, FirstOrDefault leaves fiche null.
            if (l.FicheId is int id)
                fiche = l.Type switch
                {
                    "bulletin"       => Donnees.Bulletins.FirstOrDefault(b => b.Id == id),
                    "impot"          => Donnees.Impots.FirstOrDefault(x => x.Id == id),
                    "compte_courant" => Donnees.ComptesCourants.FirstOrDefault(x => x.Id == id),
                    "commande"       => Donnees.Commandes.FirstOrDefault(x => x.Id == id),
                    _                => (object?)Donnees.Documents.FirstOrDefault(d => d.Id == id),
                };
            string detail = fiche switch
            {
                Document d        => Joindre(d.Numero, Donnees.Tiers(d.TiersId)?.ToString() ?? ""),
                BulletinSalaire b => Joindre(b.LibellePeriode, Donnees.Salarie(b.SalarieId)?.ToString() ?? ""),
                Impot x           => Joindre(x.Modele, x.Periode),
                LigneCompteCourant c => c.Libelle,
                Commande k        => Joindre(k.Numero, k.NomTiers),
                _                 => "",
            };
            // When no record is found or its detail is empty, the attachment's file name is shown
            // instead.
            string quoi = detail == "" ? l.Fichier : detail;
            string resultat = Resultat(l);
            string remarque = l.Resultat == "illisible" ? T.Iem_Illisible : "";
            // The sender stays empty. The chosen label goes into Fichier and the unreadable note
            // into Detail. Only the illisible, refuse and erreur results are flagged as alerts.
            return new Ligne(recu, "", quoi, resultat, remarque, fiche,
                             l.Resultat is "illisible" or "refuse" or "erreur");
        });
    }

    /// <summary>
    /// Empty parts are dropped before joining, so ("F-12", "") gives "F-12" with no trailing dash,
    /// and two empty parts give "".
    /// </summary>
    private static string Joindre(string a, string b) => string.Join(" — ", new[] { a, b }.Where(x => x != ""));

    /// <summary>
    /// An imported PDF whose type is not listed is reported as an imported invoice. Any result not
    /// listed here is reported as not imported.
    /// </summary>
    private static string Resultat(LigneBilanEmail l) => l.Resultat switch
    {
        "importe" => l.Type switch
        {
            "bulletin"       => T.Iem_BulletinOk,
            "impot"          => T.Iem_ImpotOk,
            "compte_courant" => T.Iem_CompteCourantOk,
            "commande"       => T.Iem_CommandeOk,
            "releve"         => T.Iem_ReleveOk,
            "rapprochement"  => T.Iem_RapprochementOk,
            _                => T.Iem_FactureOk,
        },
        "a_verifier" => T.Iem_AVerifierCourt,
        "doublon"    => T.Iem_DoublonCourt,
        "illisible"  => T.Iem_IllisibleCourt,
        "ignore"     => T.Iem_IgnoreCourt,
        _            => T.Iem_NonImporteCourt,
    };

    protected override string HtmlImpression() =>
        $"<h1>{T.Iem_Titre}</h1><p class=discret>{Impression.Date(System.DateTime.Today)}</p>" +
        Impression.Tableau(
            new[] { T.Commun_Date, T.Iem_Fichier, T.Iem_Resultat, T.Iem_Detail },
            Lignes.Select(l => new[] { l.Recu.ToString("dd/MM/yyyy HH:mm"), Impression.E(l.Fichier), Impression.E(l.Resultat), Impression.E(l.Detail) }));

    /// <summary>Marque comme vus les messages du dernier rafraîchissement.</summary>
    public void MarquerVus() => Stockage.MarquerVus(ids);

    /// <param name="Fiche">L'objet retrouvé pour cette pièce ; null si rien n'a été retenu.</param>
    public record Ligne(System.DateTime Recu, string Expediteur, string Fichier, string Resultat,
                        string Detail, object? Fiche, bool Alerte);
}
