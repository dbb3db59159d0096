namespace DalsaLix {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes de caractères localisées.
    /// </summary>
    // Mise à jour de cette classe. Modifiez le fichier .ResX plutôt que d'éditer cette classe directement.
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal partial class T {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal T() {
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new System.Resources.ResourceManager("DalsaLix.T", typeof(T).Assembly);
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Abs_Absence { get { return ResourceManager.GetString("Abs_Absence", resourceCulture); } }
        internal static string Abs_Au { get { return ResourceManager.GetString("Abs_Au", resourceCulture); } }
        internal static string Abs_Autre { get { return ResourceManager.GetString("Abs_Autre", resourceCulture); } }
        internal static string Abs_Baja { get { return ResourceManager.GetString("Abs_Baja", resourceCulture); } }
        internal static string Abs_Compensation { get { return ResourceManager.GetString("Abs_Compensation", resourceCulture); } }
        internal static string Abs_Du { get { return ResourceManager.GetString("Abs_Du", resourceCulture); } }
        internal static string Abs_EnregistrerQuandMeme { get { return ResourceManager.GetString("Abs_EnregistrerQuandMeme", resourceCulture); } }
        internal static string Abs_HeuresSaisies { get { return ResourceManager.GetString("Abs_HeuresSaisies", resourceCulture); } }
        internal static string Abs_Jours { get { return ResourceManager.GetString("Abs_Jours", resourceCulture); } }
        internal static string Abs_MoinsDeDeuxMois { get { return ResourceManager.GetString("Abs_MoinsDeDeuxMois", resourceCulture); } }
        internal static string Abs_Nouvelle { get { return ResourceManager.GetString("Abs_Nouvelle", resourceCulture); } }
        internal static string Abs_Permiso { get { return ResourceManager.GetString("Abs_Permiso", resourceCulture); } }
        internal static string Abs_Type { get { return ResourceManager.GetString("Abs_Type", resourceCulture); } }
        internal static string Abs_Vacances { get { return ResourceManager.GetString("Abs_Vacances", resourceCulture); } }
        internal static string Aff_Acteurs { get { return ResourceManager.GetString("Aff_Acteurs", resourceCulture); } }
        internal static string Aff_AdresseTravaux { get { return ResourceManager.GetString("Aff_AdresseTravaux", resourceCulture); } }
        internal static string Aff_AFacturer { get { return ResourceManager.GetString("Aff_AFacturer", resourceCulture); } }
        internal static string Aff_AffecterCategories { get { return ResourceManager.GetString("Aff_AffecterCategories", resourceCulture); } }
        internal static string Aff_AffecterChantier { get { return ResourceManager.GetString("Aff_AffecterChantier", resourceCulture); } }
        internal static string Aff_AffecterHeures { get { return ResourceManager.GetString("Aff_AffecterHeures", resourceCulture); } }
        internal static string Aff_AucuneDansListe { get { return ResourceManager.GetString("Aff_AucuneDansListe", resourceCulture); } }
        internal static string Aff_Categories { get { return ResourceManager.GetString("Aff_Categories", resourceCulture); } }
        internal static string Aff_ChanceReussite { get { return ResourceManager.GetString("Aff_ChanceReussite", resourceCulture); } }
        internal static string Aff_Chantier { get { return ResourceManager.GetString("Aff_Chantier", resourceCulture); } }
        internal static string Aff_ChantierAide { get { return ResourceManager.GetString("Aff_ChantierAide", resourceCulture); } }
        internal static string Aff_ChantierHeures { get { return ResourceManager.GetString("Aff_ChantierHeures", resourceCulture); } }
        internal static string Aff_ChantierRepere { get { return ResourceManager.GetString("Aff_ChantierRepere", resourceCulture); } }
        internal static string Aff_ClientExistant { get { return ResourceManager.GetString("Aff_ClientExistant", resourceCulture); } }
        internal static string Aff_Cloturer { get { return ResourceManager.GetString("Aff_Cloturer", resourceCulture); } }
        internal static string Aff_CloturerAide { get { return ResourceManager.GetString("Aff_CloturerAide", resourceCulture); } }
        internal static string Aff_Contact { get { return ResourceManager.GetString("Aff_Contact", resourceCulture); } }
        internal static string Aff_DebutPrevu { get { return ResourceManager.GetString("Aff_DebutPrevu", resourceCulture); } }
        internal static string Aff_DevisCompte { get { return ResourceManager.GetString("Aff_DevisCompte", resourceCulture); } }
        internal static string Aff_DureeSemaines { get { return ResourceManager.GetString("Aff_DureeSemaines", resourceCulture); } }
        internal static string Aff_Echeancier { get { return ResourceManager.GetString("Aff_Echeancier", resourceCulture); } }
        internal static string Aff_EcheancierAide { get { return ResourceManager.GetString("Aff_EcheancierAide", resourceCulture); } }
        internal static string Aff_Encaisse { get { return ResourceManager.GetString("Aff_Encaisse", resourceCulture); } }
        internal static string Aff_EtapeCloturee { get { return ResourceManager.GetString("Aff_EtapeCloturee", resourceCulture); } }
        internal static string Aff_EtapeDevisEnvoye { get { return ResourceManager.GetString("Aff_EtapeDevisEnvoye", resourceCulture); } }
        internal static string Aff_EtapeNouvelle { get { return ResourceManager.GetString("Aff_EtapeNouvelle", resourceCulture); } }
        internal static string Aff_EtapePerdue { get { return ResourceManager.GetString("Aff_EtapePerdue", resourceCulture); } }
        internal static string Aff_EtapeSignee { get { return ResourceManager.GetString("Aff_EtapeSignee", resourceCulture); } }
        internal static string Aff_Facture { get { return ResourceManager.GetString("Aff_Facture", resourceCulture); } }
        internal static string Aff_FactureAvantSignature { get { return ResourceManager.GetString("Aff_FactureAvantSignature", resourceCulture); } }
        internal static string Aff_Facturee { get { return ResourceManager.GetString("Aff_Facturee", resourceCulture); } }
        internal static string Aff_FactureeEnPartie { get { return ResourceManager.GetString("Aff_FactureeEnPartie", resourceCulture); } }
        internal static string Aff_FacturesCompte { get { return ResourceManager.GetString("Aff_FacturesCompte", resourceCulture); } }
        internal static string Aff_FaitCategories { get { return ResourceManager.GetString("Aff_FaitCategories", resourceCulture); } }
        internal static string Aff_FaitChantier { get { return ResourceManager.GetString("Aff_FaitChantier", resourceCulture); } }
        internal static string Aff_FaitHeures { get { return ResourceManager.GetString("Aff_FaitHeures", resourceCulture); } }
        internal static string Aff_Financier { get { return ResourceManager.GetString("Aff_Financier", resourceCulture); } }
        internal static string Aff_FinPrevue { get { return ResourceManager.GetString("Aff_FinPrevue", resourceCulture); } }
        internal static string Aff_Gestionnaires { get { return ResourceManager.GetString("Aff_Gestionnaires", resourceCulture); } }
        internal static string Aff_GroupeFiche { get { return ResourceManager.GetString("Aff_GroupeFiche", resourceCulture); } }
        internal static string Aff_GroupeLies { get { return ResourceManager.GetString("Aff_GroupeLies", resourceCulture); } }
        internal static string Aff_Heures { get { return ResourceManager.GetString("Aff_Heures", resourceCulture); } }
        internal static string Aff_ImpEntete { get { return ResourceManager.GetString("Aff_ImpEntete", resourceCulture); } }
        internal static string Aff_IntervenantAjouter { get { return ResourceManager.GetString("Aff_IntervenantAjouter", resourceCulture); } }
        internal static string Aff_IntervenantCible { get { return ResourceManager.GetString("Aff_IntervenantCible", resourceCulture); } }
        internal static string Aff_IntervenantRetirer { get { return ResourceManager.GetString("Aff_IntervenantRetirer", resourceCulture); } }
        internal static string Aff_IntervenantRole { get { return ResourceManager.GetString("Aff_IntervenantRole", resourceCulture); } }
        internal static string Aff_Intervenants { get { return ResourceManager.GetString("Aff_Intervenants", resourceCulture); } }
        internal static string Aff_Intitule { get { return ResourceManager.GetString("Aff_Intitule", resourceCulture); } }
        internal static string Aff_ListeAide { get { return ResourceManager.GetString("Aff_ListeAide", resourceCulture); } }
        internal static string Aff_ListeASuivre { get { return ResourceManager.GetString("Aff_ListeASuivre", resourceCulture); } }
        internal static string Aff_ListePerdues { get { return ResourceManager.GetString("Aff_ListePerdues", resourceCulture); } }
        internal static string Aff_ListeSignees { get { return ResourceManager.GetString("Aff_ListeSignees", resourceCulture); } }
        internal static string Aff_ListeToutes { get { return ResourceManager.GetString("Aff_ListeToutes", resourceCulture); } }
        internal static string Aff_MesAffaires { get { return ResourceManager.GetString("Aff_MesAffaires", resourceCulture); } }
        internal static string Aff_MesAffairesAide { get { return ResourceManager.GetString("Aff_MesAffairesAide", resourceCulture); } }
        internal static string Aff_MontantEstime { get { return ResourceManager.GetString("Aff_MontantEstime", resourceCulture); } }
        internal static string Aff_MontantEstimeHT { get { return ResourceManager.GetString("Aff_MontantEstimeHT", resourceCulture); } }
        internal static string Aff_MontantSigne { get { return ResourceManager.GetString("Aff_MontantSigne", resourceCulture); } }
        internal static string Aff_MontantSigneAide { get { return ResourceManager.GetString("Aff_MontantSigneAide", resourceCulture); } }
        internal static string Aff_MotifAffiche { get { return ResourceManager.GetString("Aff_MotifAffiche", resourceCulture); } }
        internal static string Aff_MotifPerte { get { return ResourceManager.GetString("Aff_MotifPerte", resourceCulture); } }
        internal static string Aff_NoteRouverture { get { return ResourceManager.GetString("Aff_NoteRouverture", resourceCulture); } }
        internal static string Aff_Nouveau { get { return ResourceManager.GetString("Aff_Nouveau", resourceCulture); } }
        internal static string Aff_NouveauDevis { get { return ResourceManager.GetString("Aff_NouveauDevis", resourceCulture); } }
        internal static string Aff_NouveauDevisAide { get { return ResourceManager.GetString("Aff_NouveauDevisAide", resourceCulture); } }
        internal static string Aff_NouveauSelonOnglet { get { return ResourceManager.GetString("Aff_NouveauSelonOnglet", resourceCulture); } }
        internal static string Aff_NouvelleFacture { get { return ResourceManager.GetString("Aff_NouvelleFacture", resourceCulture); } }
        internal static string Aff_NouvelleFactureAide { get { return ResourceManager.GetString("Aff_NouvelleFactureAide", resourceCulture); } }
        internal static string Aff_NumeroAuto { get { return ResourceManager.GetString("Aff_NumeroAuto", resourceCulture); } }
        internal static string Aff_Origine { get { return ResourceManager.GetString("Aff_Origine", resourceCulture); } }
        internal static string Aff_OrigineAide { get { return ResourceManager.GetString("Aff_OrigineAide", resourceCulture); } }
        internal static string Aff_OrigineApporteur { get { return ResourceManager.GetString("Aff_OrigineApporteur", resourceCulture); } }
        internal static string Aff_OrigineAucune { get { return ResourceManager.GetString("Aff_OrigineAucune", resourceCulture); } }
        internal static string Aff_OrigineCanal { get { return ResourceManager.GetString("Aff_OrigineCanal", resourceCulture); } }
        internal static string Aff_Payeur { get { return ResourceManager.GetString("Aff_Payeur", resourceCulture); } }
        internal static string Aff_PayeurAide { get { return ResourceManager.GetString("Aff_PayeurAide", resourceCulture); } }
        internal static string Aff_PayeurContact { get { return ResourceManager.GetString("Aff_PayeurContact", resourceCulture); } }
        internal static string Aff_Perdue { get { return ResourceManager.GetString("Aff_Perdue", resourceCulture); } }
        internal static string Aff_PerdueAide { get { return ResourceManager.GetString("Aff_PerdueAide", resourceCulture); } }
        internal static string Aff_PerdueDevis { get { return ResourceManager.GetString("Aff_PerdueDevis", resourceCulture); } }
        internal static string Aff_PerteAide { get { return ResourceManager.GetString("Aff_PerteAide", resourceCulture); } }
        internal static string Aff_PerteMotifObligatoire { get { return ResourceManager.GetString("Aff_PerteMotifObligatoire", resourceCulture); } }
        internal static string Aff_PerteTitre { get { return ResourceManager.GetString("Aff_PerteTitre", resourceCulture); } }
        internal static string Aff_Pluriel { get { return ResourceManager.GetString("Aff_Pluriel", resourceCulture); } }
        internal static string Aff_Prevision { get { return ResourceManager.GetString("Aff_Prevision", resourceCulture); } }
        internal static string Aff_PrevisionAide { get { return ResourceManager.GetString("Aff_PrevisionAide", resourceCulture); } }
        internal static string Aff_ProchaineAction { get { return ResourceManager.GetString("Aff_ProchaineAction", resourceCulture); } }
        internal static string Aff_Resume { get { return ResourceManager.GetString("Aff_Resume", resourceCulture); } }
        internal static string Aff_RetirerChantier { get { return ResourceManager.GetString("Aff_RetirerChantier", resourceCulture); } }
        internal static string Aff_Rouvrir { get { return ResourceManager.GetString("Aff_Rouvrir", resourceCulture); } }
        internal static string Aff_RouvrirAide { get { return ResourceManager.GetString("Aff_RouvrirAide", resourceCulture); } }
        internal static string Aff_SansChantier { get { return ResourceManager.GetString("Aff_SansChantier", resourceCulture); } }
        internal static string Aff_SignaturePrevue { get { return ResourceManager.GetString("Aff_SignaturePrevue", resourceCulture); } }
        internal static string Aff_SigneeDevis { get { return ResourceManager.GetString("Aff_SigneeDevis", resourceCulture); } }
        internal static string Aff_Signer { get { return ResourceManager.GetString("Aff_Signer", resourceCulture); } }
        internal static string Aff_SignerAide { get { return ResourceManager.GetString("Aff_SignerAide", resourceCulture); } }
        internal static string Aff_Singulier { get { return ResourceManager.GetString("Aff_Singulier", resourceCulture); } }
        internal static string Aff_Soldee { get { return ResourceManager.GetString("Aff_Soldee", resourceCulture); } }
        internal static string Aff_TitreCategories { get { return ResourceManager.GetString("Aff_TitreCategories", resourceCulture); } }
        internal static string Aff_TitreChantier { get { return ResourceManager.GetString("Aff_TitreChantier", resourceCulture); } }
        internal static string Aff_TitreHeures { get { return ResourceManager.GetString("Aff_TitreHeures", resourceCulture); } }
        internal static string Aide_Arreter { get { return ResourceManager.GetString("Aide_Arreter", resourceCulture); } }
        internal static string Aide_Connectee { get { return ResourceManager.GetString("Aide_Connectee", resourceCulture); } }
        internal static string Aide_EnAttente { get { return ResourceManager.GetString("Aide_EnAttente", resourceCulture); } }
        internal static string Aide_Erreur { get { return ResourceManager.GetString("Aide_Erreur", resourceCulture); } }
        internal static string Aide_FenetreSysteme { get { return ResourceManager.GetString("Aide_FenetreSysteme", resourceCulture); } }
        internal static string Aide_FlecheAssistance { get { return ResourceManager.GetString("Aide_FlecheAssistance", resourceCulture); } }
        internal static string Aide_FlecheClient { get { return ResourceManager.GetString("Aide_FlecheClient", resourceCulture); } }
        internal static string Apropos_Copyright { get { return ResourceManager.GetString("Apropos_Copyright", resourceCulture); } }
        internal static string Apropos_Description { get { return ResourceManager.GetString("Apropos_Description", resourceCulture); } }
        internal static string Apropos_Icones { get { return ResourceManager.GetString("Apropos_Icones", resourceCulture); } }
        internal static string Apropos_JeSuis { get { return ResourceManager.GetString("Apropos_JeSuis", resourceCulture); } }
        internal static string Apropos_NouvelleVersion { get { return ResourceManager.GetString("Apropos_NouvelleVersion", resourceCulture); } }
        internal static string Apropos_Telecharger { get { return ResourceManager.GetString("Apropos_Telecharger", resourceCulture); } }
        internal static string Apropos_Titre { get { return ResourceManager.GetString("Apropos_Titre", resourceCulture); } }
        internal static string Apropos_Version { get { return ResourceManager.GetString("Apropos_Version", resourceCulture); } }
        internal static string Attente_AvertiLe { get { return ResourceManager.GetString("Attente_AvertiLe", resourceCulture); } }
        internal static string Attente_Cloturer { get { return ResourceManager.GetString("Attente_Cloturer", resourceCulture); } }
        internal static string Attente_CloturerAide { get { return ResourceManager.GetString("Attente_CloturerAide", resourceCulture); } }
        internal static string Attente_Compte { get { return ResourceManager.GetString("Attente_Compte", resourceCulture); } }
        internal static string Attente_DateAction { get { return ResourceManager.GetString("Attente_DateAction", resourceCulture); } }
        internal static string Attente_DoubleClic { get { return ResourceManager.GetString("Attente_DoubleClic", resourceCulture); } }
        internal static string Attente_SansIdentite { get { return ResourceManager.GetString("Attente_SansIdentite", resourceCulture); } }
        internal static string Attente_Tous { get { return ResourceManager.GetString("Attente_Tous", resourceCulture); } }
        internal static string Ban_AucunCompte { get { return ResourceManager.GetString("Ban_AucunCompte", resourceCulture); } }
        internal static string Ban_AvantEntete { get { return ResourceManager.GetString("Ban_AvantEntete", resourceCulture); } }
        internal static string Ban_CarteCourte { get { return ResourceManager.GetString("Ban_CarteCourte", resourceCulture); } }
        internal static string Ban_CarteDate { get { return ResourceManager.GetString("Ban_CarteDate", resourceCulture); } }
        internal static string Ban_CarteMontant { get { return ResourceManager.GetString("Ban_CarteMontant", resourceCulture); } }
        internal static string Ban_Illisible { get { return ResourceManager.GetString("Ban_Illisible", resourceCulture); } }
        internal static string Ban_LibelleSans { get { return ResourceManager.GetString("Ban_LibelleSans", resourceCulture); } }
        internal static string Ban_MontantInvalide { get { return ResourceManager.GetString("Ban_MontantInvalide", resourceCulture); } }
        internal static string Ban_PdfSolde { get { return ResourceManager.GetString("Ban_PdfSolde", resourceCulture); } }
        internal static string Ban_PdfSoldeFinal { get { return ResourceManager.GetString("Ban_PdfSoldeFinal", resourceCulture); } }
        internal static string Ban_PdfTotalCarte { get { return ResourceManager.GetString("Ban_PdfTotalCarte", resourceCulture); } }
        internal static string Ban_SansTotaux { get { return ResourceManager.GetString("Ban_SansTotaux", resourceCulture); } }
        internal static string Ban_TotauxFaux { get { return ResourceManager.GetString("Ban_TotauxFaux", resourceCulture); } }
        internal static string Ban_TotauxSans { get { return ResourceManager.GetString("Ban_TotauxSans", resourceCulture); } }
        internal static string Ban_TypeInconnu { get { return ResourceManager.GetString("Ban_TypeInconnu", resourceCulture); } }
        internal static string Ban_VoirSurReleve { get { return ResourceManager.GetString("Ban_VoirSurReleve", resourceCulture); } }
        internal static string Banque_AReclamer { get { return ResourceManager.GetString("Banque_AReclamer", resourceCulture); } }
        internal static string Banque_AReclamerAide { get { return ResourceManager.GetString("Banque_AReclamerAide", resourceCulture); } }
        internal static string Banque_CompteCourant { get { return ResourceManager.GetString("Banque_CompteCourant", resourceCulture); } }
        internal static string Banque_CompteCourantAide { get { return ResourceManager.GetString("Banque_CompteCourantAide", resourceCulture); } }
        internal static string Banque_CreerReglement { get { return ResourceManager.GetString("Banque_CreerReglement", resourceCulture); } }
        internal static string Banque_CreerReglementAide { get { return ResourceManager.GetString("Banque_CreerReglementAide", resourceCulture); } }
        internal static string Banque_FournisseurDevine { get { return ResourceManager.GetString("Banque_FournisseurDevine", resourceCulture); } }
        internal static string Banque_Frais { get { return ResourceManager.GetString("Banque_Frais", resourceCulture); } }
        internal static string Banque_FraisAide { get { return ResourceManager.GetString("Banque_FraisAide", resourceCulture); } }
        internal static string Banque_Impot { get { return ResourceManager.GetString("Banque_Impot", resourceCulture); } }
        internal static string Banque_ImpotAide { get { return ResourceManager.GetString("Banque_ImpotAide", resourceCulture); } }
        internal static string Banque_Libelle { get { return ResourceManager.GetString("Banque_Libelle", resourceCulture); } }
        internal static string Banque_MouvementsAffiches { get { return ResourceManager.GetString("Banque_MouvementsAffiches", resourceCulture); } }
        internal static string Banque_OuvrirDepense { get { return ResourceManager.GetString("Banque_OuvrirDepense", resourceCulture); } }
        internal static string Banque_OuvrirDepenseDe { get { return ResourceManager.GetString("Banque_OuvrirDepenseDe", resourceCulture); } }
        internal static string Banque_OuvrirReglement { get { return ResourceManager.GetString("Banque_OuvrirReglement", resourceCulture); } }
        internal static string Banque_PaiementCarte { get { return ResourceManager.GetString("Banque_PaiementCarte", resourceCulture); } }
        internal static string Banque_PaiementCarteAide { get { return ResourceManager.GetString("Banque_PaiementCarteAide", resourceCulture); } }
        internal static string Banque_PayeParLigne { get { return ResourceManager.GetString("Banque_PayeParLigne", resourceCulture); } }
        internal static string Banque_RapprocherAuto { get { return ResourceManager.GetString("Banque_RapprocherAuto", resourceCulture); } }
        internal static string Banque_RapprocherAutoAide { get { return ResourceManager.GetString("Banque_RapprocherAutoAide", resourceCulture); } }
        internal static string Banque_RapprocherLigne { get { return ResourceManager.GetString("Banque_RapprocherLigne", resourceCulture); } }
        internal static string Banque_RemettreATraiter { get { return ResourceManager.GetString("Banque_RemettreATraiter", resourceCulture); } }
        internal static string Banque_RemettreATraiterAide { get { return ResourceManager.GetString("Banque_RemettreATraiterAide", resourceCulture); } }
        internal static string Banque_SansFacture { get { return ResourceManager.GetString("Banque_SansFacture", resourceCulture); } }
        internal static string Banque_SansFactureAide { get { return ResourceManager.GetString("Banque_SansFactureAide", resourceCulture); } }
        internal static string Banque_SupprimerMouvement { get { return ResourceManager.GetString("Banque_SupprimerMouvement", resourceCulture); } }
        internal static string Banque_TotalReglements { get { return ResourceManager.GetString("Banque_TotalReglements", resourceCulture); } }
        internal static string BEVM_Resume { get { return ResourceManager.GetString("BEVM_Resume", resourceCulture); } }
        internal static string Blo_Affaire { get { return ResourceManager.GetString("Blo_Affaire", resourceCulture); } }
        internal static string Blo_BudgetInitialFige { get { return ResourceManager.GetString("Blo_BudgetInitialFige", resourceCulture); } }
        internal static string Blo_Bulletin { get { return ResourceManager.GetString("Blo_Bulletin", resourceCulture); } }
        internal static string Blo_Categorie { get { return ResourceManager.GetString("Blo_Categorie", resourceCulture); } }
        internal static string Blo_Chantier { get { return ResourceManager.GetString("Blo_Chantier", resourceCulture); } }
        internal static string Blo_ChantierHeures { get { return ResourceManager.GetString("Blo_ChantierHeures", resourceCulture); } }
        internal static string Blo_ChantierPlanning { get { return ResourceManager.GetString("Blo_ChantierPlanning", resourceCulture); } }
        internal static string Blo_CompteCourant { get { return ResourceManager.GetString("Blo_CompteCourant", resourceCulture); } }
        internal static string Blo_Contact { get { return ResourceManager.GetString("Blo_Contact", resourceCulture); } }
        internal static string Blo_CorpsMetier { get { return ResourceManager.GetString("Blo_CorpsMetier", resourceCulture); } }
        internal static string Blo_Facture { get { return ResourceManager.GetString("Blo_Facture", resourceCulture); } }
        internal static string Blo_Impot { get { return ResourceManager.GetString("Blo_Impot", resourceCulture); } }
        internal static string Blo_Origine { get { return ResourceManager.GetString("Blo_Origine", resourceCulture); } }
        internal static string Blo_Prospect { get { return ResourceManager.GetString("Blo_Prospect", resourceCulture); } }
        internal static string Blo_Responsable { get { return ResourceManager.GetString("Blo_Responsable", resourceCulture); } }
        internal static string Blo_Salarie { get { return ResourceManager.GetString("Blo_Salarie", resourceCulture); } }
        internal static string Blo_SalarieAbsences { get { return ResourceManager.GetString("Blo_SalarieAbsences", resourceCulture); } }
        internal static string Blo_SalarieHeures { get { return ResourceManager.GetString("Blo_SalarieHeures", resourceCulture); } }
        internal static string Blo_SalarieOuvrage { get { return ResourceManager.GetString("Blo_SalarieOuvrage", resourceCulture); } }
        internal static string Blo_SalariePlanning { get { return ResourceManager.GetString("Blo_SalariePlanning", resourceCulture); } }
        internal static string Blo_Tiers { get { return ResourceManager.GetString("Blo_Tiers", resourceCulture); } }
        internal static string Blo_Unite { get { return ResourceManager.GetString("Blo_Unite", resourceCulture); } }
        internal static string Bud_Aide { get { return ResourceManager.GetString("Bud_Aide", resourceCulture); } }
        internal static string Bud_AideCorrection { get { return ResourceManager.GetString("Bud_AideCorrection", resourceCulture); } }
        internal static string Bud_AideInitial { get { return ResourceManager.GetString("Bud_AideInitial", resourceCulture); } }
        internal static string Bud_AjouterInitial { get { return ResourceManager.GetString("Bud_AjouterInitial", resourceCulture); } }
        internal static string Bud_AjouterInitialAide { get { return ResourceManager.GetString("Bud_AjouterInitialAide", resourceCulture); } }
        internal static string Bud_Correction { get { return ResourceManager.GetString("Bud_Correction", resourceCulture); } }
        internal static string Bud_Corrections { get { return ResourceManager.GetString("Bud_Corrections", resourceCulture); } }
        internal static string Bud_Corriger { get { return ResourceManager.GetString("Bud_Corriger", resourceCulture); } }
        internal static string Bud_CorrigerAide { get { return ResourceManager.GetString("Bud_CorrigerAide", resourceCulture); } }
        internal static string Bud_CorrigerPoste { get { return ResourceManager.GetString("Bud_CorrigerPoste", resourceCulture); } }
        internal static string Bud_Initial { get { return ResourceManager.GetString("Bud_Initial", resourceCulture); } }
    }
    #pragma warning restore 1591
}
