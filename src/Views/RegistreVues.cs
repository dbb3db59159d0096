/*
 * Maps each ViewModel type to a factory for the sheet that displays it, and builds sheets on
 * demand. Creer looks up the view model's exact runtime type in the shared static table, builds
 * the sheet, binds it to the view model and starts filter tracking the first time that view model
 * is shown. Enregistrer hands every table key to the shell with a delegate that goes through
 * Creer, so sheets built by the shell get the same binding and tracking. The table is filled once
 * in the static initializer and is only read afterwards.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using DalsaLix.Services;
using DalsaLix.ViewModels;

namespace DalsaLix.Views;

/// <summary>
/// Fabrique des vues : associe chaque ViewModel à la fiche qui l'affiche.
/// </summary>
public static class RegistreVues
{
    /// <summary>
    /// Keyed by the concrete view model type. Each factory ignores its argument and returns a fresh
    /// sheet, which leaves the binding to Creer. A key's sheet need not share its name:
    /// PlanningFenetreViewModel yields PlanningVue.
    /// </summary>
    private static readonly Dictionary<Type, Func<ViewModelBase, FicheVue>> Table = new Dictionary<Type, Func<ViewModelBase, FicheVue>>
    {
        [typeof(AbsenceViewModel)]            = _ => { return new AbsenceVue(); },
        [typeof(ActionsEnAttenteViewModel)]   = _ => { return new ActionsEnAttenteVue(); },
        [typeof(BanqueViewModel)]             = _ => { return new BanqueVue(); },
        [typeof(BulletinViewModel)]           = _ => { return new BulletinVue(); },
        [typeof(CompteCourantViewModel)]      = _ => { return new CompteCourantVue(); },
        [typeof(LigneCompteCourantViewModel)] = _ => { return new LigneCompteCourantVue(); },
        [typeof(ExportGestorViewModel)]       = _ => { return new ExportGestorVue(); },
        [typeof(ImpotsViewModel)]             = _ => { return new ImpotsVue(); },
        [typeof(ImpotViewModel)]              = _ => { return new ImpotVue(); },
        [typeof(BulletinsErreursViewModel)]   = _ => { return new BulletinsErreursVue(); },
        [typeof(CategorieViewModel)]          = _ => { return new CategorieVue(); },
        [typeof(RechercheViewModel)]          = _ => { return new RechercheVue(); },
        [typeof(CategoriesViewModel)]         = _ => { return new CategoriesVue(); },
        [typeof(ChantierViewModel)]           = _ => { return new ChantierVue(); },
        [typeof(AffaireViewModel)]            = _ => { return new AffaireVue(); },
        [typeof(AffairesViewModel)]           = _ => { return new AffairesVue(); },
        [typeof(ChantiersViewModel)]          = _ => { return new ChantiersVue(); },
        [typeof(CommandeViewModel)]           = _ => { return new CommandeVue(); },
        [typeof(CommandesFournisseursViewModel)] = _ => { return new CommandesFournisseursVue(); },
        [typeof(ContactsViewModel)]           = _ => { return new ContactsVue(); },
        [typeof(CorpsMetierViewModel)]        = _ => { return new CorpsMetierVue(); },
        [typeof(CorpsMetiersViewModel)]       = _ => { return new CorpsMetiersVue(); },
        [typeof(DemandePrixViewModel)]        = _ => { return new DemandePrixVue(); },
        [typeof(DemandesPrixViewModel)]       = _ => { return new DemandesPrixVue(); },
        [typeof(DocumentViewModel)]           = _ => { return new DocumentVue(); },
        [typeof(FacturesAReclamerListeViewModel)] = _ => { return new FacturesAReclamerListeVue(); },
        [typeof(FacturesAReclamerViewModel)]      = _ => { return new FacturesAReclamerVue(); },
        [typeof(FacturesFournisseursViewModel)]   = _ => { return new FacturesFournisseursVue(); },
        [typeof(DevisClientsViewModel)]       = _ => { return new DevisClientsVue(); },
        [typeof(ImportsEmailViewModel)]       = _ => { return new ImportsEmailVue(); },
        [typeof(ImportMailViewModel)]         = _ => { return new ImportMailVue(); },
        [typeof(RelevesImportesViewModel)]    = _ => { return new RelevesImportesVue(); },
        [typeof(ListesViewModel)]             = _ => { return new ListesVue(); },
        [typeof(NoteSuiviViewModel)]          = _ => { return new NoteSuiviVue(); },
        [typeof(OrigineViewModel)]            = _ => { return new OrigineVue(); },
        [typeof(OriginesViewModel)]           = _ => { return new OriginesVue(); },
        [typeof(PlanningBarreViewModel)]      = _ => { return new PlanningBarreVue(); },
        [typeof(PlanningFenetreViewModel)]    = _ => { return new PlanningVue(); },
        [typeof(RapprochementViewModel)]      = _ => { return new RapprochementVue(); },
        [typeof(ReglementViewModel)]          = _ => { return new ReglementVue(); },
        [typeof(ReportPlanningViewModel)]     = _ => { return new ReportPlanningVue(); },
        [typeof(ResponsableViewModel)]        = _ => { return new ResponsableVue(); },
        [typeof(ResponsablesViewModel)]       = _ => { return new ResponsablesVue(); },
        [typeof(SalarieViewModel)]            = _ => { return new SalarieVue(); },
        [typeof(SalariesViewModel)]           = _ => { return new SalariesVue(); },
        [typeof(ScenarioViewModel)]           = _ => { return new ScenarioVue(); },
        [typeof(ScenariosViewModel)]          = _ => { return new ScenariosVue(); },
        [typeof(SocieteViewModel)]            = _ => { return new SocieteVue(); },
        [typeof(TableauDeBordViewModel)]      = _ => { return new TableauDeBordVue(); },
        [typeof(TiersViewModel)]              = _ => { return new TiersVue(); },
        [typeof(TresorerieViewModel)]         = _ => { return new TresorerieVue(); },
        [typeof(UniteViewModel)]              = _ => { return new UniteVue(); },
        [typeof(UnitesViewModel)]             = _ => { return new UnitesVue(); },
    };

    /// <summary>
    /// Returns a new sheet bound to vm, or null when vm's type has no entry in the table.
    /// </summary>
    public static FicheVue? Creer(ViewModelBase vm)
    {
        // The lookup uses the exact runtime type, so a subclass of a registered view model is not
        // found and gets null rather than its base type's sheet. A null vm throws a
        // NullReferenceException here on GetType.
        if (!Table.TryGetValue(vm.GetType(), out var fabrique)) return null;
        var vue = fabrique(vm);
        // This is set before filter tracking starts and before the sheet is returned, so the
        // sheet's bindings resolve against this view model.
        vue.DataContext = vm;
        // Les filtres d'un ViewModel ne sont suivis qu'une seule fois.
        if (!vm.FiltresSuivis) { vm.FiltresSuivis = true; FiltresRetenus.Suivre(vm); }
        // The same view model can be shown in several sheets. Each call creates a new sheet, but
        // tracking happens only on the first call.
        return vue;
    }

    /// <summary>
    /// Enregistre auprès du shell chaque type de ViewModel de la table, avec sa fabrique de fiche.
    /// </summary>
    public static void Enregistrer()
    {
        // The delegate calls Creer rather than the factory directly, so sheets built through the
        // shell also get their DataContext and one-time filter tracking. The shell receives the
        // key type of each table entry.
        foreach (var (modele, fabrique) in Table) VuesShell.Enregistrer(modele, vm => Creer(vm));
    }
}
