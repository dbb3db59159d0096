/*
 * Turns the folders found under a root into checkable entries, one per folder, all checked at
 * first, so the user can pick which ones to import; Choisis then returns the paths of the
 * still-checked entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels
{
    /// <summary>Les dossiers que l'on accepte d'importer ; coche et décoche à volonté.</summary>
    public partial class DossierAImporter : ObservableObject
    {
        public DossierAImporter(Services.ImportComplet.Dossier dossier)
        {
            Dossier = dossier;
            inclus = true;   // tout est pris ; l'utilisateur écarte ce qu'il ne veut pas
        }

        public Services.ImportComplet.Dossier Dossier { get; }
        /// <summary>
        /// Shows the name with its file count, e.g. a folder "Factures" holding 12 files reads
        /// "Factures (12)".
        /// </summary>
        public string Libelle => $"{Dossier.Nom} ({Dossier.Fichiers})";

        /// <summary>
        /// The toolkit generates the public Inclus property from this field, with change
        /// notification; Choisis filters on it.
        /// </summary>
        [ObservableProperty]
        private bool inclus;
    }

    public class ToutImporterViewModel
    {
        public ToutImporterViewModel(string racine)
        {
            Racine = racine;
            // The list is built once, here, so folders added later under the root do not appear.
            Dossiers = [.. Services.ImportComplet.Dossiers(racine).Select(d => new DossierAImporter(d))];
        }

        public string Racine { get; }
        public List<DossierAImporter> Dossiers { get; }

        /// <summary>Les dossiers gardés, pour la suite.</summary>
        public List<string> Choisis => [.. Dossiers.Where(d => d.Inclus).Select(d => d.Dossier.Chemin)];
    }

    public interface IAccepteLesReleves
    {
        Task ImporterReleves(IReadOnlyList<string> chemins);
    }

    public interface IImporteLesPdf
    {
        Task ImporterPdfs(IReadOnlyList<string> pdfs);
    }
}

namespace DalsaLix.Views
{
    public partial class ToutImporterVue : FeuilleVue
    {
        public ToutImporterVue() { InitializeComponent(); }
    }
}
