namespace DalsaLix.ViewModels;

using DalsaLix.Models;
using DalsaLix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

   // ── Demande de prix ───────────────────────────────────────────────────────────

public partial class DemandePrixViewModel : ViewModelBase, IAccepteLesPdf
{
   public DemandePrixViewModel(DemandePrix demande)
   {
      Demande = demande;
      // Les fournisseurs, lus dans la liste des tiers.
      fournisseurs = Donnees.TiersDuSens(Sens.Fournisseur);
      // Les corps de métier, lus dans le registre et triés sur le nom.
      corpsMetiers = Donnees.CorpsMetiers.OrderBy(c => c.Nom).ToList();
   }

   public DemandePrix Demande { get; }

   public override object Element
      => Demande;

      protected override object? NouvelleFiche()
         => Donnees.NouvelleDemandePrix(Demande.AffaireId);

   /// <summary>La portée : les pièces de l'affaire de la demande, s'il y en a une.</summary>
   public override Func<object, bool>? Portee
      => Demande.AffaireId is int affaireId ? DeLAffaire(affaireId) : null;

   /// <summary>L'affaire : pour montrer son nom (non modifiable).</summary>
   public string NomAffaire
      => Demande.NomAffaire;

   public Affaire? Affaire
      => Donnees.Affaire(Demande.AffaireId);

   /// <summary>Les fournisseurs, pour le menu du champ.</summary>
   [ObservableProperty]
   private List<Tiers> fournisseurs;

   /// <summary>Le fournisseur choisi — on pose alors son identifiant sur la demande.</summary>
   public Tiers? Fournisseur
   {
      get => Donnees.Tiers(Demande.TiersId);
      set
      {
         // A null from the view never clears the supplier, so once set it can only be replaced.
         if (value is not null)
            Demande.TiersId = value.Id;

         OnPropertyChanged(nameof(Fournisseur));
      }
   }

   // ── Un nouveau fournisseur, sans quitter la demande ──

   /// <summary>On crée un fournisseur sans quitter la demande — la liste le voit à la fermeture.</summary>
   [RelayCommand]
   private void NouveauFournisseur()
      => Fenetres.Creer(Donnees.NouveauTiers(true),
         (Tiers t) =>
         {
            // The list must be rebuilt first so the new supplier is part of it before it becomes
            // the selection.
            Fournisseurs = Donnees.TiersDuSens(Sens.Fournisseur);
            Fournisseur = t;
         });

   // ── Le métier ciblé ──

   /// <summary>Les corps de métier, pour le menu du champ — lus dans le registre.</summary>
   [ObservableProperty]
   private List<CorpsMetier> corpsMetiers;

   /// <summary>Le métier choisi — on pose alors son identifiant sur la demande.</summary>
   public CorpsMetier? CorpsMetier
   {
      get => Donnees.CorpsMetier(Demande.CorpsMetierId);
      set
      {
         Demande.CorpsMetierId = value?.Id;
         OnPropertyChanged(nameof(CorpsMetier));
      }
   }

   /// <summary>On crée un métier sans quitter la demande — la liste le voit à la fermeture.</summary>
   [RelayCommand]
   private void NouveauCorpsMetier()
      => Fenetres.Creer(Donnees.NouveauCorpsMetier(), (CorpsMetier c) =>
      {
         // La liste d'abord, puis le métier choisi.
         CorpsMetiers = Donnees.CorpsMetiers.OrderBy(x => x.Nom).ToList();
         // Setting the trade after the list is replaced lets the combo box find the new item.
         CorpsMetier = c;
      });

   public override string Titre
   {
      get
      {
         // The title uses the supplier name, falls back to the job name, and uses the generic
         // label when both are empty.
         string? nom = Demande.NomFournisseur is { Length: > 0 } f ? f : Demande.NomAffaire;
         return nom is { Length: > 0 } ? Langues.F(T.Tit_DemandePrix, nom) : T.Dp_Singulier;
      }
   }

   /// <summary>On relit les listes — le fournisseur qu'on vient de créer, et le nom de l'affaire.</summary>
   public override void Rafraichir()
   {
      var frais = Donnees.TiersDuSens(Sens.Fournisseur);

      // On ne touche pas si rien ne change.
      if (!frais.SequenceEqual(Fournisseurs))
      {
         // Replacing the list can make the bound combo box clear the selection and write a null
         // supplier back, so the id is kept and then set again.
         var id = Demande.TiersId;
         Fournisseurs = frais;
         // The Fournisseur setter ignores null, but this direct write puts the supplier back even
         // if the id was changed on the way.
         Demande.TiersId = id;
         OnPropertyChanged(nameof(Fournisseur));
      }

      // Les corps de métier aussi.
      var metiersFrais = Donnees.CorpsMetiers.OrderBy(c => c.Nom).ToList();
      // SequenceEqual compares the lists item by item in sort order, so a rename that changes the
      // order also counts as a change.
      if (!metiersFrais.SequenceEqual(CorpsMetiers))
      {
         // CorpsMetier's setter accepts null, so a combo box reset would erase the trade; the id
         // is kept across the swap.
         int? id = Demande.CorpsMetierId;
         CorpsMetiers = metiersFrais;
         Demande.CorpsMetierId = id;
         OnPropertyChanged(nameof(CorpsMetier));
      }

      // The job name is always raised again, even when neither list has changed.
      OnPropertyChanged(nameof(NomAffaire));
      base.Rafraichir();
   }

   // ── Le PDF ──

   /// <summary>La pièce mise en avant.</summary>
      [ObservableProperty]
      [NotifyCanExecuteChangedFor(nameof(OuvrirPdfCommand), nameof(EnregistrerPdfCommand), nameof(RetirerPdfCommand))]
      private PdfJoint? pieceSelectionnee;

      private bool PdfChoisi
         => PieceSelectionnee is not null;

      /// <summary>
      ///  Attache un PDF à la demande.
      ///  Sans <paramref name="depose"/>, on ouvre le sélecteur de fichier ;
      ///  avec un dépôt, on l'ajoute sans ouvrir quoi que ce soit.
      /// </summary>
      [RelayCommand]
      private async Task AjouterPdf(string? depose = null)
      {
         // A dropped file skips the file picker, and if the picker is cancelled nothing is
         // attached.
         var chemin = depose ?? await Fenetres.ChoisirPdf();
         if (chemin is not null)
            PieceSelectionnee = Donnees.AttacherPdf(Demande, chemin);
      }

   /// <summary>Ouvre le PDF de la pièce choisie.</summary>
   [RelayCommand(CanExecute = nameof(PdfChoisi))]
   private void OuvrirPdf()
   {
      if (PieceSelectionnee?.Nom is { } nom)
         Fenetres.OuvrirPiece(nom);
   }

   /// <summary>On enregistre le PDF ailleurs.</summary>
   [RelayCommand(CanExecute = nameof(PdfChoisi))]
   private Task EnregistrerPdf()
      => PieceSelectionnee?.Nom is { } nom ? Fenetres.EnregistrerPdf(nom) : Task.CompletedTask;

   /// <summary>Retire la pièce choisie — seulement avec l'accord.</summary>
   [RelayCommand(CanExecute = nameof(PdfChoisi))]
   private async Task RetirerPdf()
   {
      // Nothing is removed without a chosen piece and the user's confirmation.
      if (PieceSelectionnee is not { } piece
          || !await Fenetres.Confirmer(Langues.F(T.DocVM_RetirerPdf, piece.Designation), T.Commun_Retirer))
         return;

      Donnees.RetirerPdf(Demande, Demande.PiecesJointes, piece);
   }

   /// <summary>La fiche imprimée.</summary>
   protected override string HtmlImpression()
      => $"<h1>{Impression.E(Titre)}</h1><p class=discret>{Langues.F(T.Imp_FicheDemandePrix, Impression.Date(DateTime.Today))}</p>"
         + Impression.Tableau(new[] { T.Aff_Singulier, T.Commun_Fournisseur, T.Cm_Singulier, T.Commun_Numero, T.Commun_Date, T.Commun_MontantHT },
            new[] { new[] { Impression.E(Demande.NomAffaire), Impression.E(Demande.NomFournisseur), Impression.E(Demande.NomCorpsMetier),
                     Impression.E(Demande.Numero), Impression.Date(Demande.Date),
                     Demande.MontantHT is { } ht ? Impression.Euro(ht) : "" } })
         + $"<p>{Impression.E(Demande.Descriptif).Replace("\n", "<br>")}</p>";
}
