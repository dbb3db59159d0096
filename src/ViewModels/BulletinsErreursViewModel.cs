/*
 * Gathers the payslips that have read errors, sorted by employee and then newest period first, and
 * prints them as an HTML table whose header reuses the summary built in Rafraichir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaLix;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

public partial class BulletinsErreursViewModel : ViewModelBase
{
    [ObservableProperty] public partial List<BulletinSalaire> Bulletins { get; set; } = new();
    [ObservableProperty] public partial BulletinSalaire? Selection { get; set; }
    [ObservableProperty] public partial string Resume { get; set; } = "";

    /// <summary>
    /// The base class receives the current selection, which is null when nothing is selected.
    /// </summary>
    protected override object? ASupprimer => Selection;
    /// <summary>
    /// Only payslips in the last refreshed list match, so the scope follows Rafraichir.
    /// </summary>
    public override Func<object, bool>? Portee => o => o is BulletinSalaire b && Bulletins.Contains(b);

    public override string Titre => Langues.F(T.Tit_BulletinsErreur, Donnees.Societe.Nom);

    public override void Rafraichir()
    {
        Bulletins = Donnees.Bulletins.Where(b => b.ErreursLecture != "")
            .OrderBy(b => b.NomSalarie).ThenByDescending(b => b.Periode).ToList();
        // Built after the list is replaced, so the count matches the rows.
        Resume = Langues.F(T.BEVM_Resume, Bulletins.Count);
        base.Rafraichir();
    }

    /// <summary>
    /// Six headers match the six cells of each row.
    /// </summary>
    protected override string HtmlImpression() =>
        $"<h1>{T.Menu_BulletinsErreur}</h1><p class=discret>{Impression.Date(DateTime.Today)} — {Impression.E(Resume)}</p>" +
        Impression.Tableau([T.Rapp_Salarie, T.Rapp_Periode, T.Bul_Brut, T.Rapp_NetAPayer, T.Bul_CoutTotal, T.Doc_ErreurLecture],
            Bulletins.Select(b => new[] { Impression.E(b.NomSalarie), Impression.E(b.LibellePeriode), Impression.Euro(b.Brut), Impression.Euro(b.NetAPayer), Impression.Euro(b.CoutTotal), Impression.E(b.ErreursLecture) }));
}
