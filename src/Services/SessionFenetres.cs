using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using DalsaLix.Models;
using DalsaLix.ViewModels;
using DalsaLix.Views;

namespace DalsaLix.Services
{
    // Session des fenetres ouvertes, par societe : a la reconnexion a une societe, ses
    // fenetres se rebatissent. Une fenetre restauree revient par le meme chemin que son
    // ouverture : les fiches s'ouvrent dans leur fenetre, les menus a leur place (dans le
    // shell ou en fenetre autonome).
    public static class SessionFenetres
    {
        // Fiches restaurables par leur identifiant, selon leur genre.
        private static IEnumerable<object> Fiches(string genre) => genre switch
        {
            "Tiers" => Donnees.TousLesTiers,
            "Document" => Donnees.Documents,
            "Reglement" => Donnees.Reglements,
            "Commande" => Donnees.Commandes,
            "Salarie" => Donnees.Salaries,
            "BulletinSalaire" => Donnees.Bulletins,
            "Categorie" => Donnees.Categories,
            "Chantier" => Donnees.Chantiers,
            "Responsable" => Donnees.Responsables,
            "OrigineContact" => Donnees.Origines,
            "Scenario" => Donnees.Scenarios,
            "Unite" => Donnees.Unites,
            "CorpsMetier" => Donnees.CorpsMetiers,
            "DemandePrix" => Donnees.DemandesPrix,
            "Affaire" => Donnees.Affaires,
            "NoteSuivi" => Donnees.Notes,
            "Absence" => Donnees.Absences,
            "Planning" => Donnees.Plannings,
            _ => null
        };

        /// <summary>
        /// Id is read by reflection because the record types share no common base. A missing or
        /// non-int property gives null.
        /// </summary>
        private static int? IdDe(object fiche) => fiche.GetType().GetProperty("Id")?.GetValue(fiche) as int?;

        // Les vues qu'on sait rebatir sans parametre. Les autres sont ignorees a la photo.
        private static readonly Dictionary<string, Func<ViewModelBase>> SansParametre = new()
        {
            ["SalariesViewModel"] = () => new SalariesViewModel(),
            ["BanqueViewModel"] = () => new BanqueViewModel(),
            ["UnitesViewModel"] = () => new UnitesViewModel(),
            ["SocieteViewModel"] = () => new SocieteViewModel(),
            ["ResponsablesViewModel"] = () => new ResponsablesViewModel(),
            ["DevisClientsViewModel"] = () => new DevisClientsViewModel(),
            ["ScenariosViewModel"] = () => new ScenariosViewModel(),
            ["RapprochementViewModel"] = () => new RapprochementViewModel(),
            ["OriginesViewModel"] = () => new OriginesViewModel(),
            ["FacturesAReclamerViewModel"] = () => new FacturesAReclamerViewModel(),
            ["FacturesAReclamerListeViewModel"] = () => new FacturesAReclamerListeViewModel(),
            ["DemandesPrixViewModel"] = () => new DemandesPrixViewModel(),
            ["CorpsMetiersViewModel"] = () => new CorpsMetiersViewModel(),
            ["CommandesFournisseursViewModel"] = () => new CommandesFournisseursViewModel(),
            ["CategoriesViewModel"] = () => new CategoriesViewModel(),
            ["BulletinsErreursViewModel"] = () => new BulletinsErreursViewModel()
        };

        // Fichier de session, dans le dossier des reglages.
        public static string Fichier { get; set; } =
            Path.Combine(Plateforme.DossierReglages, "session.json");

        // Une fenetre comme elle s'enregistre : sa vue (genre, parametre, fiche), l'onglet
        // actif de son menu, sa position et sa taille quand elle est normale, si elle est
        // active, le choix de son menu, son etat (Maximized / FullScreen) et si elle est
        // un onglet du shell (DansShell).
        public record Entree(string Genre, string Parametre, int? Id, int Onglet, int X, int Y, double Largeur, double Hauteur, bool Active, int? Choisi = null, string? Etat = null, bool DansShell = false);

        // La vue d'un menu (et son parametre), ou la fiche qu'il montre.
        private static (string Vue, string? Parametre, int? Id)? Recette(object? vm)
        {
            switch (vm)
            {
                // The parameter is stored as the enum name and parsed back in Creer. Renaming an
                // enum member makes old entries fail to restore.
                case ListesViewModel l: return ("ListesViewModel", l.Sens.ToString(), null);
                case ContactsViewModel c: return ("ContactsViewModel", c.Liste.ToString(), null);
                case AffairesViewModel a: return ("AffairesViewModel", a.Liste.ToString(), null);
                case ChantiersViewModel ch: return ("ChantiersViewModel", ch.Liste.ToString(), null);
                // Les miennes ou toutes : rendu au constructeur au reveil.
                case ActionsEnAttenteViewModel act: return ("ActionsEnAttenteViewModel", act.Miennes.ToString(), null);
                // Vue persistee : sans elle la liste revient sur "Toutes".
                case FacturesFournisseursViewModel ff: return ("FacturesFournisseursViewModel", ff.Etat, null);
                // Vue par chantiers ou non : rendue au constructeur au reveil.
                case PlanningFenetreViewModel p: return ("PlanningFenetreViewModel", p.Planning.ParChantiers.ToString(), null);
            }
            // Anything that is not a ViewModelBase cannot be restored.
            if (vm is not ViewModelBase h) return null;
            // Views are identified by their type name, which must match the keys of SansParametre.
            if (SansParametre.ContainsKey(h.GetType().Name)) return (h.GetType().Name, null, null);
            // Fiche d'un menu : restauree par son identifiant. Une fiche neuve ne compte pas.
            if (h.Element is { } e && Fiches(e.GetType().Name) is not null && !Donnees.EstNeuve(e)
                && (e is not Document d || d.Version != default))
                return IdDe(e) is { } ide ? (e.GetType().Name, null, ide) : null;
            // Anything else is not saved.
            return null;
        }

        // Choix persistable d'un menu : sans lui, les menus restaures reviennent sans
        // aucun element choisi.
        private static int? Choisi(object? vm) => vm switch
        {
            ListesViewModel l => l.TiersFiltre?.Id,
            ContactsViewModel c => c.TiersFiltre?.Id,
            AffairesViewModel a => a.AffaireFiltre?.Id,
            ChantiersViewModel ch => ch.ChantierFiltre?.Id,
            SalariesViewModel sa => sa.SalarieFiltre?.Id,
            _ => null
        };

        private static void Choisir(ViewModelBase vm, int? id)
        {
            // No saved selection leaves the view on its default.
            if (id is null) return;
            switch (vm)
            {
                case ListesViewModel l: l.TiersFiltre = Donnees.Tiers(id.Value); break;
                case ContactsViewModel c: c.TiersFiltre = Donnees.Tiers(id.Value); break;
                case AffairesViewModel a: a.AffaireFiltre = Donnees.Affaire(id); break;
                case ChantiersViewModel c: c.ChantierFiltre = Donnees.Chantier(id); break;
                case SalariesViewModel s: s.SalarieFiltre = Donnees.Salarie(id.Value); break;
            }
        }

        // La vue d'une entree, a partir de sa recette.
        private static ViewModelBase? Creer(Entree e) => e.Genre switch
        {
            "ListesViewModel" => Enum.TryParse(e.Parametre, out Sens s) ? new ListesViewModel(s) : null,
            "AffairesViewModel" => Enum.TryParse(e.Parametre, out ListeAffaires l) ? new AffairesViewModel(l) : null,
            "ChantiersViewModel" => new ChantiersViewModel(Enum.TryParse(e.Parametre, out ListeChantiers c) ? c : ListeChantiers.Tous),
            "ContactsViewModel" => Enum.TryParse(e.Parametre, out ListeContacts l) && l != ListeContacts.Fournisseurs ? new ContactsViewModel(l) : null,
            "ActionsEnAttenteViewModel" => new ActionsEnAttenteViewModel(e.Parametre == bool.TrueString),
            "FacturesFournisseursViewModel" => e.Parametre is { } et ? new FacturesFournisseursViewModel(et) : new FacturesFournisseursViewModel("Toutes"),
            "PlanningFenetreViewModel" => new PlanningFenetreViewModel(e.Parametre == bool.TrueString),
            _ => SansParametre.TryGetValue(e.Genre, out var fab) ? fab() : null
        };

        // Le menu d'une fenetre : le TabControl de classe "menu", a defaut le premier.
        private static TabControl? Menu(Window w)
        {
            // Every TabControl in the window is searched, not only direct children.
            var menus = w.GetLogicalDescendants().OfType<TabControl>().ToList();
            // A control with the "menu" class wins over others. With no such control, the first
            // one found is used.
            return menus.FirstOrDefault(t => t.Classes.Contains("menu")) ?? menus.FirstOrDefault();
        }

        // Les entrees des fenetres ouvertes : une par fenetre autonome, une par onglet
        // du shell.
        public static IEnumerable<Entree> Photo(IEnumerable<Window> fenetres) => fenetres.SelectMany(w =>
        {
            // Les onglets du shell : par onglet, sa recette et son choix.
            if (w is ShellWindow s)
                return s.Shell.Onglets.Select(o => (Vm: o, Recette: Recette(o.Vm))).Where(x => x.Recette is not null)
                    .Select(x => new Entree(x.Recette!.Value.Vue, x.Recette.Value.Parametre, x.Recette.Value.Id, -1, 0, 0, 0, 0, ReferenceEquals(x.Vm, s.Shell.Actif), Choisi(x.Vm.Vm), DansShell: true));
            // Windows whose content has no recipe, such as unknown views or new unsaved records,
            // are left out of the session.
            if (Recette(w.DataContext) is not { } recette) return [];
            var (vue, parametre, id) = recette;
            // Geometry is only meaningful in the Normal state. Maximized or full-screen windows
            // store zeros, and Replacer skips zero sizes.
            var normale = w.WindowState == WindowState.Normal;
            // L'onglet selectionne du menu.
            int index = (Menu(w) as SelectingItemsControl)?.SelectedIndex ?? -1;
            // Position et taille ne valent que pour une fenetre normale.
            int x = normale ? w.Position.X : 0, y = normale ? w.Position.Y : 0;
            // ClientSize is saved and later assigned to Width and Height, so the size round-trips
            // as client area.
            double largeur = normale ? w.ClientSize.Width : 0, hauteur = normale ? w.ClientSize.Height : 0;
            // Only one window is normally active, so at most one standalone entry is marked
            // active.
            var active = w.IsActive;
            // Seuls les etats maximise et plein ecran sont gardes.
            var etat = w.WindowState is WindowState.Maximized or WindowState.FullScreen ? w.WindowState.ToString() : null;
            // Onglet is -1 when the window has no menu, and Replacer then leaves the tab alone.
            return [new Entree(vue, parametre, id, index, x, y, largeur, hauteur, active, Choisi(w.DataContext), etat, false)];
        });

        // Sessions de toutes les societes, dans un seul fichier. Un fichier absent ou
        // illisible donne des sessions vides.
        public static Dictionary<int, List<Entree>> Lire(string? chemin = null)
        {
            // Any read or parse error, including a missing file, yields an empty set of sessions.
            try
            {
                // A file whose JSON is the literal null yields an empty dictionary instead of
                // null.
                return JsonSerializer.Deserialize<Dictionary<int, List<Entree>>>(File.ReadAllText(chemin ?? Fichier)) ?? new();
            }
            catch { return new(); }
        }

        // Remplace la session de la societe, sans toucher aux autres.
        public static void Enregistrer(IEnumerable<Window> fenetres, int societeId, string? chemin = null)
        {
            // While a restore is running, each reopened window could trigger a save. Skipping here
            // keeps a half-rebuilt set of windows from overwriting the stored session.
            if (restauration) return;
            try
            {
                // The whole file is read back and only this company's key is replaced, so the
                // sessions of other companies survive the write.
                var toutes = Lire(chemin);
                // The photo is materialised before writing. An empty list is still stored, which
                // clears this company's session rather than keeping an old one.
                toutes[societeId] = [.. Photo(fenetres)];
                // The settings folder may not exist on a first run.
                Directory.CreateDirectory(Path.GetDirectoryName(chemin ?? Fichier)!);
                File.WriteAllText(chemin ?? Fichier, JsonSerializer.Serialize(toutes));
            }
            catch { }
        }

        // Rebatit les fenetres de la session : autonomes d'abord, les onglets du shell
        // ensuite en ordre inverse. Une entree qui ne repond plus ne gene pas les autres.
        //
        // L'enregistrement est suspendu le temps de la restauration.
        private static bool restauration;
        public static List<Window> Restaurer(IEnumerable<Entree> entrees)
        {
            var restaurees = new List<Window>();
            Window? actif = null;
            (ShellWindow Fenetre, OngletShell Vm)? onglet = null;
            // This is reset in the finally block, so an exception during the loop cannot leave
            // saving switched off.
            restauration = true;
            try
            {
                // Standalone windows are rebuilt first, then shell tabs in reverse of their saved
                // order, so opening each tab through the same path as a live opening ends with
                // them in the saved order. Entries are read twice, so they must be enumerable more
                // than once.
                foreach (var e in entrees.Where(e => !e.DansShell).Concat(entrees.Where(e => e.DansShell).Reverse()))
                {
                    // A failure on one entry is swallowed, so the remaining entries are still
                    // restored.
                    try
                    {
                        // A null result means the entry can no longer be rebuilt: the record is
                        // gone, the parameter no longer parses, or access is refused.
                        if (Ouvrir(e) is not { } w) continue;
                        if (e.DansShell && w is ShellWindow shell)
                        {
                            // L'onglet actif du shell est rendu a la fin.
                            if (e.Active && shell.Shell.Actif is { } ongletActif)
                                onglet = (shell, ongletActif);
                            // A shell tab is not repositioned or added to the returned list. Its
                            // window is the shell, which has no geometry of its own in the entry.
                            continue;
                        }
                        (w.DataContext as ViewModelBase)?.Rafraichir();
                        Replacer(w, e);
                        restaurees.Add(w);
                        if (e.Active) actif = w;
                    }
                    catch { }
                }
            }
            finally { restauration = false; }
            // The active shell tab is set only after every tab is open. Otherwise each later
            // opening would become the active tab.
            if (onglet is { Fenetre: { } fenetre, Vm: { } vm })
                fenetre.Shell.Actif = vm;
            // Activation comes last so the previously active window ends up in front of all the
            // others restored after it.
            actif?.Activate();
            return restaurees;
        }

        // Avec un identifiant, la fenetre de la fiche. Sans identifiant, le menu est
        // rebati : dans le shell ou en fenetre autonome.
        private static Window? Ouvrir(Entree e)
        {
            if (e.Id is { } id)
            {
                // The record is matched on its Id property. A record type without an Id never
                // matches, so its entry is skipped.
                var elt = Fiches(e.Genre)?.FirstOrDefault(f => IdDe(f) == id);
                // Entries with an Id reopen the record's own window. The last argument asks for a
                // standalone window unless the entry was a shell tab.
                return elt is null ? null : Fenetres.Ouvrir(elt, null, !e.DansShell);
            }
            var vm = Creer(e);
            if (vm is null) return null;

            // Access rights are checked again at restore time, so a view the current user may no
            // longer open is dropped.
            if (!Fenetres.Autorise(vm)) return null;
            // The saved selection is applied before the view is shown.
            Choisir(vm, e.Choisi);
            return e.DansShell ? Fenetres.Afficher(vm) : Fenetres.AfficherEnFenetre(vm);
        }

        // L'onglet, la geometrie PUIS l'etat : une fenetre maximisee garde la geometrie
        // qu'on lui a donnee avant.
        private static void Replacer(Window w, Entree e)
        {
            // The saved tab index is applied only if it is still in range and that tab is enabled,
            // since tabs can differ between sessions.
            if (Menu(w) is { } menu && e.Onglet >= 0 && e.Onglet < menu.ItemCount
                && menu.Items[e.Onglet] is TabItem x && x.IsEnabled)
                menu.SelectedIndex = e.Onglet;
            // Zero sizes mark a window saved while maximized or full screen, so its geometry is
            // not reapplied.
            if (e.Largeur > 0 && e.Hauteur > 0)
            {
                // On n'impose la taille qu'a une fenetre redimensionnable.
                if (w.CanResize) (w.Width, w.Height) = (e.Largeur, e.Hauteur);
                var position = new Avalonia.PixelPoint(e.X, e.Y);
                // The saved position is applied only if it falls inside a current screen's working
                // area. A window saved on a monitor that is no longer there keeps its default
                // position.
                if (w.Screens.All.Any(s => s.WorkingArea.Contains(position))) w.Position = position;
            }
            // The state is set after the geometry so that leaving Maximized later returns to the
            // saved size.
            if (e.Etat == nameof(WindowState.Maximized)) w.WindowState = WindowState.Maximized;
            else if (e.Etat == nameof(WindowState.FullScreen)) w.WindowState = WindowState.FullScreen;
        }
    }
}
