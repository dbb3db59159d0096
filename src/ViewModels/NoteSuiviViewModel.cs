/*
 * Edits one follow-up note and the appointment attached to it, and only sends that appointment
 * when the note is saved. The constructor takes a snapshot of the appointment as it was last
 * saved. PeutEnregistrer asks about a past date and prepares the send by comparing against that
 * snapshot. Sauver then saves, replaces the snapshot and starts the send without waiting for it.
 * Changes on the note itself are relayed to the derived properties bound in the view, and
 * CloturerEtCreer closes the note and builds the next one in the same context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static DalsaLix.Services.Donnees;
using static DalsaLix.Services.Fenetres;

namespace DalsaLix.ViewModels;

/// <summary>Fiche d'une note, d'une action ou d'un rendez-vous.</summary>
public partial class NoteSuiviViewModel : ViewModelBase {
  public NoteSuiviViewModel(NoteSuivi note) {
    Note = note;
    // A version of zero or less counts as never saved, so there is no recorded date for the
    // past-date question to compare against.
    dateEnregistree = note.Version <= 0 ? null : note.DateAction;
    // Reference state of the appointment as saved; the next send is worked out against it.
    rdvEnregistre = RendezVousEnvoi.Photo(note);
    Rdv = new(note);
    // Cloturee and AvertiLe feed computed properties, so their changes must be re-announced under
    // those names or the view would go stale.
    Note.PropertyChanged += (_, e) => {
      if (e.PropertyName == nameof(NoteSuivi.Cloturee)) OnPropertyChanged(nameof(ActionActive));
      if (e.PropertyName == nameof(NoteSuivi.AvertiLe)) OnPropertyChanged(nameof(AvertiLeTexte));
    };
  }

  public NoteSuivi Note { get; }
  DateTime? dateEnregistree;
  PhotoRdv rdvEnregistre;

  protected override async Task<bool> PeutEnregistrer() {
    var alerte = QuestionDatePassee(Note, dateEnregistree, DateTime.Today);
    // Declining the confirmation cancels the save before anything is prepared for sending.
    if (alerte != null && !await Confirmer(alerte, T.Commun_Enregistrer)) return false;
    // Kept in a field because the synchronous Sauver consumes it afterwards.
    envoiPrevu = await RendezVousEnvoi.Preparer(Note, rdvEnregistre);
    return true;
  }

  protected override bool Sauver() {
    if (!base.Sauver()) return false;
    dateEnregistree = Note.DateAction;
    // The previous snapshot must be captured before it is replaced, since the send compares the
    // note against it.
    var avant = rdvEnregistre;
    rdvEnregistre = RendezVousEnvoi.Photo(Note);
    // Not awaited: the save returns at once and any failure is reported later by Envoyer.
    _ = Envoyer(envoiPrevu, avant);
    return true;
  }

  EnvoiRdv? envoiPrevu;
  [RelayCommand(CanExecute = nameof(PeutEcrire))]
  async Task RenvoyerInvitation() {
    // Resending is refused while changes are unsaved, as the invitation would not match them.
    if (Modifie) { await Informer(T.Rdv_RenvoyerApresEnregistrement); return; }
    // A non-null result is a message shown as is; null shows the confirmation naming the
    // attachment.
    await Informer(await RendezVousEnvoi.RenvoyerAuClient(Note) ?? Langues.F(T.Rdv_Renvoyee, Note.NomRattachement));
    rdvEnregistre = RendezVousEnvoi.Photo(Note);
    Rafraichir();
  }

  async Task Envoyer(EnvoiRdv? envoi, PhotoRdv avant) {
    var echec = await RendezVousEnvoi.Envoyer(Note, envoi, avant);
    if (echec != null) await Informer(echec);
  }

  public override object Element => Note;

  protected override object NouvelleFiche()
    => NouvelleNote(Note.AffaireId, Note.TiersId, Note.ChantierId, Note.ResponsableId);

  // Le rendez-vous : on le prépare tout de suite, on choisit les invités ensuite — et on ne
  // l'envoie qu'à l'enregistrement.
  public SaisieRendezVous Rdv { get; }

  [ObservableProperty] System.Collections.Generic.List<ChoixResponsable> destinataires = [];

  /// <summary>Désactivée une fois la note clôturée — on crée l'action suivante à la place.</summary>
  public bool ActionActive => !Note.Cloturee;

  public decimal Jours {
    // Negative values become 0, and the decimal is truncated, so 2.7 is stored as 2.
    get => Note.JoursAvertissement; set => Note.JoursAvertissement = Math.Max(0, (int)value);
  }

  public string AvertiLeTexte {
    get {
      if (Note.AvertiLe is { } date) return Langues.F(T.Note_AvertiLe, date, Note.NomsResponsables);
      // With no warning date, the text is empty as soon as one responsible has a non-blank email,
      // and otherwise says there is no recipient.
      return Note.ResponsableIds.Select(Donnees.Responsable)
        .Any(r => !string.IsNullOrWhiteSpace(r?.Email)) ? "" : T.Note_PasDestinataire;
    }
  }

  // Le titre du panneau, pour la liste des fiches ouvertes.
  public override string Titre => Langues.F(T.Imp_ActionTitre, Note.NomRattachement);

  // « Ouvrir une fiche » sur une action propose une nouvelle action du même contexte ;
  // sur tout autre élément, une action à son tour.
  public override Func<object, bool> Portee => o =>
    o is not NoteSuivi nn || nn.AffaireId == Note.AffaireId && nn.TiersId == Note.TiersId
      && nn.ChantierId == Note.ChantierId && nn.ResponsableId == Note.ResponsableId;

  public override void Rafraichir() {
    // The choices are rebuilt only when their responsibles differ from all responsibles sorted by
    // name, for example after one is added elsewhere.
    if (!Destinataires.Select(c => c.Responsable).SequenceEqual(Donnees.Responsables.OrderBy(r => r.Nom)))
      Destinataires = ChoixResponsable.Pour(Note.ResponsableIds);
    Rdv.Rafraichir();
    OnPropertyChanged(nameof(AvertiLeTexte));
    base.Rafraichir();
  }

  /// <summary>Clôture cette action et crée la suivante, une fois la fiche enregistrée, avec les
  /// mêmes destinataires et le même délai d'avertissement.</summary>
  internal async Task<NoteSuivi?> CloturerEtCreer() {
    // If closing fails, nothing is created and null is returned.
    if (!await RendezVousEnvoi.Cloturer(Note)) return null;
    rdvEnregistre = RendezVousEnvoi.Photo(Note);
    var suivante = Donnees.NouvelleNote(Note.AffaireId, Note.TiersId, Note.ChantierId, Note.ResponsableId);
    // Copied so the two notes do not share one list.
    suivante.ResponsableIds = [.. Note.ResponsableIds];
    suivante.JoursAvertissement = Note.JoursAvertissement;
    return suivante;
  }

  [RelayCommand(CanExecute = nameof(PeutEcrire))]
  async Task CloturerEtNouvelle() {
    if (await CloturerEtCreer() is { } suivante) Ouvrir(suivante, Portee);
  }

  protected override string HtmlImpression() =>
    $"<h1>{Langues.F(T.Imp_ActionTitre, Impression.E(Note.NomRattachement))}</h1>" +
    $"<p class=discret>{Langues.F(T.Imp_ActionDu, Impression.Date(Note.Date), Impression.Date(DateTime.Today))}</p>\n" +
    $"<p>{Impression.E(Note.Texte)}</p>\n" +
    $"<p>{(Note.Cloturee
      ? Langues.F(T.Imp_ActionCloturee, Impression.Date(Note.DateCloture))
      : Langues.F(T.Imp_ActionProchaine, Impression.Date(Note.DateAction), Note.JoursAvertissement, Impression.E(Note.NomsResponsables)))}</p>";
}
