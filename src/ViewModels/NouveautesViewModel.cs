using System.Collections.Generic;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

// Les nouveautés de la version installée : les notes de chaque version, de la plus récente à la
// plus ancienne. Rien à gérer, rien à modifier : on la lit puis on la ferme.
public sealed class NouveautesViewModel(string titre, string soustitre, IReadOnlyList<NotesVersion> versions,
                                        string bouton, bool avecPlusTard) {
  public string Titre => titre;
  public string SousTitre => soustitre;
  public IReadOnlyList<NotesVersion> Versions => versions;
  /// <summary>
  /// True when there are no version notes, so the view can show an empty state.
  /// </summary>
  public bool SansNotes => versions.Count == 0;
  public string Bouton => bouton;
  /// <summary>
  /// Whether a later button is shown next to the main button.
  /// </summary>
  public bool AvecPlusTard => avecPlusTard;
}
