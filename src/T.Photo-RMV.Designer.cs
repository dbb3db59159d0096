namespace DalsaLix {
    internal partial class T {
        
        internal static string Photo_Titres {
            get {
                return ResourceManager.GetString("Photo_Titres", resourceCulture);
            }
        }
        
        internal static string Photo_TotalExportees {
            get {
                return ResourceManager.GetString("Photo_TotalExportees", resourceCulture);
            }
        }
        
        internal static string Photo_Toutes {
            get {
                return ResourceManager.GetString("Photo_Toutes", resourceCulture);
            }
        }
        
        internal static string Plan_Affaires {
            get {
                return ResourceManager.GetString("Plan_Affaires", resourceCulture);
            }
        }
        
        internal static string Plan_Aujourdhui {
            get {
                return ResourceManager.GetString("Plan_Aujourdhui", resourceCulture);
            }
        }
        
        internal static string Plan_Barre {
            get {
                return ResourceManager.GetString("Plan_Barre", resourceCulture);
            }
        }
        
        internal static string Plan_Barre_Titre {
            get {
                return ResourceManager.GetString("Plan_Barre_Titre", resourceCulture);
            }
        }
        
        internal static string Plan_Ciseaux {
            get {
                return ResourceManager.GetString("Plan_Ciseaux", resourceCulture);
            }
        }
        
        internal static string Plan_Couper {
            get {
                return ResourceManager.GetString("Plan_Couper", resourceCulture);
            }
        }
        
        internal static string Plan_CouperAu {
            get {
                return ResourceManager.GetString("Plan_CouperAu", resourceCulture);
            }
        }
        
        internal static string Plan_CouperBarre {
            get {
                return ResourceManager.GetString("Plan_CouperBarre", resourceCulture);
            }
        }
        
        internal static string Plan_CouperIci {
            get {
                return ResourceManager.GetString("Plan_CouperIci", resourceCulture);
            }
        }
        
        internal static string Plan_Depassement {
            get {
                return ResourceManager.GetString("Plan_Depassement", resourceCulture);
            }
        }
        
        internal static string Plan_DeuxSemaines {
            get {
                return ResourceManager.GetString("Plan_DeuxSemaines", resourceCulture);
            }
        }
        
        internal static string Plan_Duree {
            get {
                return ResourceManager.GetString("Plan_Duree", resourceCulture);
            }
        }
        
        internal static string Plan_EnregistrerAvantCoupe {
            get {
                return ResourceManager.GetString("Plan_EnregistrerAvantCoupe", resourceCulture);
            }
        }
        
        internal static string Plan_EnregistrerFiche {
            get {
                return ResourceManager.GetString("Plan_EnregistrerFiche", resourceCulture);
            }
        }
        
        internal static string Plan_HeuresParJour {
            get {
                return ResourceManager.GetString("Plan_HeuresParJour", resourceCulture);
            }
        }
        
        internal static string Plan_HeuresPrevues {
            get {
                return ResourceManager.GetString("Plan_HeuresPrevues", resourceCulture);
            }
        }
        
        internal static string Plan_JoursReportes {
            get {
                return ResourceManager.GetString("Plan_JoursReportes", resourceCulture);
            }
        }
        
        internal static string Plan_LegAujourdhui {
            get {
                return ResourceManager.GetString("Plan_LegAujourdhui", resourceCulture);
            }
        }
        
        internal static string Plan_LegBarre {
            get {
                return ResourceManager.GetString("Plan_LegBarre", resourceCulture);
            }
        }
        
        internal static string Plan_LegChome {
            get {
                return ResourceManager.GetString("Plan_LegChome", resourceCulture);
            }
        }
        
        internal static string Plan_LegConge {
            get {
                return ResourceManager.GetString("Plan_LegConge", resourceCulture);
            }
        }
        
        internal static string Plan_LegRendezVous {
            get {
                return ResourceManager.GetString("Plan_LegRendezVous", resourceCulture);
            }
        }
        
        internal static string Plan_LegReporte {
            get {
                return ResourceManager.GetString("Plan_LegReporte", resourceCulture);
            }
        }
        
        internal static string Plan_LegSurcharge {
            get {
                return ResourceManager.GetString("Plan_LegSurcharge", resourceCulture);
            }
        }
        
        internal static string Plan_Mois {
            get {
                return ResourceManager.GetString("Plan_Mois", resourceCulture);
            }
        }
        
        internal static string Plan_NouvelleBarre {
            get {
                return ResourceManager.GetString("Plan_NouvelleBarre", resourceCulture);
            }
        }
        
        internal static string Plan_PasFusionnee {
            get {
                return ResourceManager.GetString("Plan_PasFusionnee", resourceCulture);
            }
        }
        
        internal static string Plan_PeriodePrecedente {
            get {
                return ResourceManager.GetString("Plan_PeriodePrecedente", resourceCulture);
            }
        }
        
        internal static string Plan_PeriodeSuivante {
            get {
                return ResourceManager.GetString("Plan_PeriodeSuivante", resourceCulture);
            }
        }
        
        internal static string Plan_RendezVous {
            get {
                return ResourceManager.GetString("Plan_RendezVous", resourceCulture);
            }
        }
        
        internal static string Plan_Reste {
            get {
                return ResourceManager.GetString("Plan_Reste", resourceCulture);
            }
        }
        
        internal static string Plan_Semaine {
            get {
                return ResourceManager.GetString("Plan_Semaine", resourceCulture);
            }
        }
        
        internal static string Plan_Titre {
            get {
                return ResourceManager.GetString("Plan_Titre", resourceCulture);
            }
        }
        
        internal static string Plan_Total {
            get {
                return ResourceManager.GetString("Plan_Total", resourceCulture);
            }
        }
        
        internal static string Plan_TotalBarre {
            get {
                return ResourceManager.GetString("Plan_TotalBarre", resourceCulture);
            }
        }
        
        internal static string Plan_Totaux {
            get {
                return ResourceManager.GetString("Plan_Totaux", resourceCulture);
            }
        }
        
        internal static string Plan_TotauxSansPrevu {
            get {
                return ResourceManager.GetString("Plan_TotauxSansPrevu", resourceCulture);
            }
        }
        
        internal static string Plan_WeekEnd {
            get {
                return ResourceManager.GetString("Plan_WeekEnd", resourceCulture);
            }
        }
        
        internal static string Prog_Enregistrement {
            get {
                return ResourceManager.GetString("Prog_Enregistrement", resourceCulture);
            }
        }
        
        internal static string Prog_Lecture {
            get {
                return ResourceManager.GetString("Prog_Lecture", resourceCulture);
            }
        }
        
        internal static string Prog_Rattachement {
            get {
                return ResourceManager.GetString("Prog_Rattachement", resourceCulture);
            }
        }
        
        internal static string Prog_Tentatives {
            get {
                return ResourceManager.GetString("Prog_Tentatives", resourceCulture);
            }
        }
        
        internal static string Prog_TentativesCommande {
            get {
                return ResourceManager.GetString("Prog_TentativesCommande", resourceCulture);
            }
        }
        
        internal static string Prospect_Pluriel {
            get {
                return ResourceManager.GetString("Prospect_Pluriel", resourceCulture);
            }
        }
        
        internal static string Prospect_Singulier {
            get {
                return ResourceManager.GetString("Prospect_Singulier", resourceCulture);
            }
        }
        
        internal static string Prospect_Suivi {
            get {
                return ResourceManager.GetString("Prospect_Suivi", resourceCulture);
            }
        }
        
        internal static string Rapp_ARapprocher {
            get {
                return ResourceManager.GetString("Rapp_ARapprocher", resourceCulture);
            }
        }
        
        internal static string Rapp_DateReglement {
            get {
                return ResourceManager.GetString("Rapp_DateReglement", resourceCulture);
            }
        }
        
        internal static string Rapp_DatesReleves {
            get {
                return ResourceManager.GetString("Rapp_DatesReleves", resourceCulture);
            }
        }
        
        internal static string Rapp_DejaRapproche {
            get {
                return ResourceManager.GetString("Rapp_DejaRapproche", resourceCulture);
            }
        }
        
        internal static string Rapp_FichesARapprocher {
            get {
                return ResourceManager.GetString("Rapp_FichesARapprocher", resourceCulture);
            }
        }
        
        internal static string Rapp_FournisseurDevine {
            get {
                return ResourceManager.GetString("Rapp_FournisseurDevine", resourceCulture);
            }
        }
        
        internal static string Rapp_Gestor {
            get {
                return ResourceManager.GetString("Rapp_Gestor", resourceCulture);
            }
        }
        
        internal static string Rapp_NetAPayer {
            get {
                return ResourceManager.GetString("Rapp_NetAPayer", resourceCulture);
            }
        }
        
        internal static string Rapp_Periode {
            get {
                return ResourceManager.GetString("Rapp_Periode", resourceCulture);
            }
        }
        
        internal static string Rapp_Pied {
            get {
                return ResourceManager.GetString("Rapp_Pied", resourceCulture);
            }
        }
        
        internal static string Rapp_ProprietaireAide {
            get {
                return ResourceManager.GetString("Rapp_ProprietaireAide", resourceCulture);
            }
        }
        
        internal static string Rapp_Rapproche {
            get {
                return ResourceManager.GetString("Rapp_Rapproche", resourceCulture);
            }
        }
        
        internal static string Rapp_Rapprocher {
            get {
                return ResourceManager.GetString("Rapp_Rapprocher", resourceCulture);
            }
        }
        
        internal static string Rapp_RapprocherAide {
            get {
                return ResourceManager.GetString("Rapp_RapprocherAide", resourceCulture);
            }
        }
        
        internal static string Rapp_Rechercher {
            get {
                return ResourceManager.GetString("Rapp_Rechercher", resourceCulture);
            }
        }
        
        internal static string Rapp_ResteAAffecter {
            get {
                return ResourceManager.GetString("Rapp_ResteAAffecter", resourceCulture);
            }
        }
        
        internal static string Rapp_Salarie {
            get {
                return ResourceManager.GetString("Rapp_Salarie", resourceCulture);
            }
        }
        
        internal static string Rapp_TousReleves {
            get {
                return ResourceManager.GetString("Rapp_TousReleves", resourceCulture);
            }
        }
        
        internal static string Rapp_TousRelevesAide {
            get {
                return ResourceManager.GetString("Rapp_TousRelevesAide", resourceCulture);
            }
        }
        
        internal static string Rapp_ToutDecocher {
            get {
                return ResourceManager.GetString("Rapp_ToutDecocher", resourceCulture);
            }
        }
        
        internal static string Rat_Confirmer {
            get {
                return ResourceManager.GetString("Rat_Confirmer", resourceCulture);
            }
        }
        
        internal static string Rat_Creer {
            get {
                return ResourceManager.GetString("Rat_Creer", resourceCulture);
            }
        }
        
        internal static string Rat_Fait {
            get {
                return ResourceManager.GetString("Rat_Fait", resourceCulture);
            }
        }
        
        internal static string Rat_MontantPreleve {
            get {
                return ResourceManager.GetString("Rat_MontantPreleve", resourceCulture);
            }
        }
        
        internal static string Rch_Aucun {
            get {
                return ResourceManager.GetString("Rch_Aucun", resourceCulture);
            }
        }
        
        internal static string Rch_Bulletins {
            get {
                return ResourceManager.GetString("Rch_Bulletins", resourceCulture);
            }
        }
        
        internal static string Rch_Chantiers {
            get {
                return ResourceManager.GetString("Rch_Chantiers", resourceCulture);
            }
        }
        
        internal static string Rch_Clients {
            get {
                return ResourceManager.GetString("Rch_Clients", resourceCulture);
            }
        }
        
        internal static string Rch_Commandes {
            get {
                return ResourceManager.GetString("Rch_Commandes", resourceCulture);
            }
        }
        
        internal static string Rch_CompteCourant {
            get {
                return ResourceManager.GetString("Rch_CompteCourant", resourceCulture);
            }
        }
        
        internal static string Rch_Detail {
            get {
                return ResourceManager.GetString("Rch_Detail", resourceCulture);
            }
        }
        
        internal static string Rch_Devis {
            get {
                return ResourceManager.GetString("Rch_Devis", resourceCulture);
            }
        }
        
        internal static string Rch_FacturesClients {
            get {
                return ResourceManager.GetString("Rch_FacturesClients", resourceCulture);
            }
        }
        
        internal static string Rch_FacturesFournisseurs {
            get {
                return ResourceManager.GetString("Rch_FacturesFournisseurs", resourceCulture);
            }
        }
        
        internal static string Rch_Fournisseurs {
            get {
                return ResourceManager.GetString("Rch_Fournisseurs", resourceCulture);
            }
        }
        
        internal static string Rch_Impots {
            get {
                return ResourceManager.GetString("Rch_Impots", resourceCulture);
            }
        }
        
        internal static string Rch_Placeholder {
            get {
                return ResourceManager.GetString("Rch_Placeholder", resourceCulture);
            }
        }
        
        internal static string Rch_Prospects {
            get {
                return ResourceManager.GetString("Rch_Prospects", resourceCulture);
            }
        }
        
        internal static string Rch_Reglements {
            get {
                return ResourceManager.GetString("Rch_Reglements", resourceCulture);
            }
        }
        
        internal static string Rch_Releves {
            get {
                return ResourceManager.GetString("Rch_Releves", resourceCulture);
            }
        }
        
        internal static string Rch_Resume {
            get {
                return ResourceManager.GetString("Rch_Resume", resourceCulture);
            }
        }
        
        internal static string Rch_Salaries {
            get {
                return ResourceManager.GetString("Rch_Salaries", resourceCulture);
            }
        }
        
        internal static string Rch_Taper {
            get {
                return ResourceManager.GetString("Rch_Taper", resourceCulture);
            }
        }
        
        internal static string Rdv_Case {
            get {
                return ResourceManager.GetString("Rdv_Case", resourceCulture);
            }
        }
        
        internal static string Rdv_ConfirmationNonNotee {
            get {
                return ResourceManager.GetString("Rdv_ConfirmationNonNotee", resourceCulture);
            }
        }
        
        internal static string Rdv_ConfirmeLe {
            get {
                return ResourceManager.GetString("Rdv_ConfirmeLe", resourceCulture);
            }
        }
        
        internal static string Rdv_Date {
            get {
                return ResourceManager.GetString("Rdv_Date", resourceCulture);
            }
        }
        
        internal static string Rdv_Duree {
            get {
                return ResourceManager.GetString("Rdv_Duree", resourceCulture);
            }
        }
        
        internal static string Rdv_EnvoiImpossible {
            get {
                return ResourceManager.GetString("Rdv_EnvoiImpossible", resourceCulture);
            }
        }
        
        internal static string Rdv_Envoyer {
            get {
                return ResourceManager.GetString("Rdv_Envoyer", resourceCulture);
            }
        }
        
        internal static string Rdv_EnvoyerAnnulation {
            get {
                return ResourceManager.GetString("Rdv_EnvoyerAnnulation", resourceCulture);
            }
        }
        
        internal static string Rdv_EnvoyerConfirmation {
            get {
                return ResourceManager.GetString("Rdv_EnvoyerConfirmation", resourceCulture);
            }
        }
        
        internal static string Rdv_Heure {
            get {
                return ResourceManager.GetString("Rdv_Heure", resourceCulture);
            }
        }
        
        internal static string Rdv_PasDEmail {
            get {
                return ResourceManager.GetString("Rdv_PasDEmail", resourceCulture);
            }
        }
        
        internal static string Rdv_Rattachement {
            get {
                return ResourceManager.GetString("Rdv_Rattachement", resourceCulture);
            }
        }
        
        internal static string Rdv_Renvoyee {
            get {
                return ResourceManager.GetString("Rdv_Renvoyee", resourceCulture);
            }
        }
        
        internal static string Rdv_Renvoyer {
            get {
                return ResourceManager.GetString("Rdv_Renvoyer", resourceCulture);
            }
        }
        
        internal static string Rdv_RenvoyerApresEnregistrement {
            get {
                return ResourceManager.GetString("Rdv_RenvoyerApresEnregistrement", resourceCulture);
            }
        }
        
        internal static string Rdv_Responsables {
            get {
                return ResourceManager.GetString("Rdv_Responsables", resourceCulture);
            }
        }
        
        internal static string Rdv_Salaries {
            get {
                return ResourceManager.GetString("Rdv_Salaries", resourceCulture);
            }
        }
        
        internal static string Rdv_Titre {
            get {
                return ResourceManager.GetString("Rdv_Titre", resourceCulture);
            }
        }
        
        internal static string Rec_1 {
            get {
                return ResourceManager.GetString("Rec_1", resourceCulture);
            }
        }
        
        internal static string Rec_12 {
            get {
                return ResourceManager.GetString("Rec_12", resourceCulture);
            }
        }
        
        internal static string Rec_2 {
            get {
                return ResourceManager.GetString("Rec_2", resourceCulture);
            }
        }
        
        internal static string Rec_3 {
            get {
                return ResourceManager.GetString("Rec_3", resourceCulture);
            }
        }
        
        internal static string Rec_6 {
            get {
                return ResourceManager.GetString("Rec_6", resourceCulture);
            }
        }
        
        internal static string Rec_Aucune {
            get {
                return ResourceManager.GetString("Rec_Aucune", resourceCulture);
            }
        }
        
        internal static string Rec_Fin {
            get {
                return ResourceManager.GetString("Rec_Fin", resourceCulture);
            }
        }
        
        internal static string Rec_Jour {
            get {
                return ResourceManager.GetString("Rec_Jour", resourceCulture);
            }
        }
        
        internal static string Rec_MettreAJour {
            get {
                return ResourceManager.GetString("Rec_MettreAJour", resourceCulture);
            }
        }
        
        internal static string Rec_MettreAJourConfirmer {
            get {
                return ResourceManager.GetString("Rec_MettreAJourConfirmer", resourceCulture);
            }
        }
        
        internal static string Rec_Titre {
            get {
                return ResourceManager.GetString("Rec_Titre", resourceCulture);
            }
        }
        
        internal static string Rec_TtcCommande {
            get {
                return ResourceManager.GetString("Rec_TtcCommande", resourceCulture);
            }
        }
        
        internal static string Rec_TtcFacture {
            get {
                return ResourceManager.GetString("Rec_TtcFacture", resourceCulture);
            }
        }
        
        internal static string Reg_Apparence {
            get {
                return ResourceManager.GetString("Reg_Apparence", resourceCulture);
            }
        }
        
        internal static string Reg_ReduireTransparence {
            get {
                return ResourceManager.GetString("Reg_ReduireTransparence", resourceCulture);
            }
        }
        
        internal static string Reg_ReduireTransparenceAide {
            get {
                return ResourceManager.GetString("Reg_ReduireTransparenceAide", resourceCulture);
            }
        }
        
        internal static string Reg_ReduireTransparenceAideWindows {
            get {
                return ResourceManager.GetString("Reg_ReduireTransparenceAideWindows", resourceCulture);
            }
        }
        
        internal static string Reg_Theme {
            get {
                return ResourceManager.GetString("Reg_Theme", resourceCulture);
            }
        }
        
        internal static string Reg_ThemeAuto {
            get {
                return ResourceManager.GetString("Reg_ThemeAuto", resourceCulture);
            }
        }
        
        internal static string Reg_ThemeAutoWindows {
            get {
                return ResourceManager.GetString("Reg_ThemeAutoWindows", resourceCulture);
            }
        }
        
        internal static string Reg_ThemeClair {
            get {
                return ResourceManager.GetString("Reg_ThemeClair", resourceCulture);
            }
        }
        
        internal static string Reg_ThemeSombre {
            get {
                return ResourceManager.GetString("Reg_ThemeSombre", resourceCulture);
            }
        }
        
        internal static string Reg_Titre {
            get {
                return ResourceManager.GetString("Reg_Titre", resourceCulture);
            }
        }
        
        internal static string Regl_BulletinPaye {
            get {
                return ResourceManager.GetString("Regl_BulletinPaye", resourceCulture);
            }
        }
        
        internal static string Regl_FactureReglee {
            get {
                return ResourceManager.GetString("Regl_FactureReglee", resourceCulture);
            }
        }
        
        internal static string Regl_ImprimerRecu {
            get {
                return ResourceManager.GetString("Regl_ImprimerRecu", resourceCulture);
            }
        }
        
        internal static string Regl_ImprimerRecuRaccourci {
            get {
                return ResourceManager.GetString("Regl_ImprimerRecuRaccourci", resourceCulture);
            }
        }
        
        internal static string Regl_JustificatifAide {
            get {
                return ResourceManager.GetString("Regl_JustificatifAide", resourceCulture);
            }
        }
        
        internal static string Regl_JustificatifCompte {
            get {
                return ResourceManager.GetString("Regl_JustificatifCompte", resourceCulture);
            }
        }
        
        internal static string Regl_LigneReleve {
            get {
                return ResourceManager.GetString("Regl_LigneReleve", resourceCulture);
            }
        }
        
        internal static string Regl_ModePaiement {
            get {
                return ResourceManager.GetString("Regl_ModePaiement", resourceCulture);
            }
        }
        
        internal static string Regl_NouveauJustificatif {
            get {
                return ResourceManager.GetString("Regl_NouveauJustificatif", resourceCulture);
            }
        }
        
        internal static string Regl_Onglet {
            get {
                return ResourceManager.GetString("Regl_Onglet", resourceCulture);
            }
        }
        
        internal static string Regl_OuCommande {
            get {
                return ResourceManager.GetString("Regl_OuCommande", resourceCulture);
            }
        }
        
        internal static string Regl_RapprocheSur {
            get {
                return ResourceManager.GetString("Regl_RapprocheSur", resourceCulture);
            }
        }
        
        internal static string Regl_Rattachement {
            get {
                return ResourceManager.GetString("Regl_Rattachement", resourceCulture);
            }
        }
        
        internal static string Regl_Reference {
            get {
                return ResourceManager.GetString("Regl_Reference", resourceCulture);
            }
        }
        
        internal static string Regl_VoirReleve {
            get {
                return ResourceManager.GetString("Regl_VoirReleve", resourceCulture);
            }
        }
        
        internal static string Rep_ASavoir {
            get {
                return ResourceManager.GetString("Rep_ASavoir", resourceCulture);
            }
        }
        
        internal static string Rep_ChantierFerme {
            get {
                return ResourceManager.GetString("Rep_ChantierFerme", resourceCulture);
            }
        }
        
        internal static string Rep_Corrige {
            get {
                return ResourceManager.GetString("Rep_Corrige", resourceCulture);
            }
        }
        
        internal static string Rep_DejaSaisi {
            get {
                return ResourceManager.GetString("Rep_DejaSaisi", resourceCulture);
            }
        }
        
        internal static string Rep_Explication {
            get {
                return ResourceManager.GetString("Rep_Explication", resourceCulture);
            }
        }
        
        internal static string Rep_HeuresReelles {
            get {
                return ResourceManager.GetString("Rep_HeuresReelles", resourceCulture);
            }
        }
        
        internal static string Rep_Pied {
            get {
                return ResourceManager.GetString("Rep_Pied", resourceCulture);
            }
        }
        
        internal static string Rep_Prevu {
            get {
                return ResourceManager.GetString("Rep_Prevu", resourceCulture);
            }
        }
        
        internal static string Rep_Reporter {
            get {
                return ResourceManager.GetString("Rep_Reporter", resourceCulture);
            }
        }
        
        internal static string Rep_SansTaux {
            get {
                return ResourceManager.GetString("Rep_SansTaux", resourceCulture);
            }
        }
        
        internal static string Rep_Titre {
            get {
                return ResourceManager.GetString("Rep_Titre", resourceCulture);
            }
        }
        
        internal static string Rep_TousChantiers {
            get {
                return ResourceManager.GetString("Rep_TousChantiers", resourceCulture);
            }
        }
        
        internal static string Repart_Aide {
            get {
                return ResourceManager.GetString("Repart_Aide", resourceCulture);
            }
        }
        
        internal static string Repart_Fiche {
            get {
                return ResourceManager.GetString("Repart_Fiche", resourceCulture);
            }
        }
        
        internal static string Repart_Titre {
            get {
                return ResourceManager.GetString("Repart_Titre", resourceCulture);
            }
        }
        
        internal static string Repart_Valider {
            get {
                return ResourceManager.GetString("Repart_Valider", resourceCulture);
            }
        }
        
        internal static string Res_Commandes {
            get {
                return ResourceManager.GetString("Res_Commandes", resourceCulture);
            }
        }
        
        internal static string Res_Factures {
            get {
                return ResourceManager.GetString("Res_Factures", resourceCulture);
            }
        }
        
        internal static string Res_FacturesImprime {
            get {
                return ResourceManager.GetString("Res_FacturesImprime", resourceCulture);
            }
        }
        
        internal static string Res_PayeResteDu {
            get {
                return ResourceManager.GetString("Res_PayeResteDu", resourceCulture);
            }
        }
        
        internal static string Res_Reclamer {
            get {
                return ResourceManager.GetString("Res_Reclamer", resourceCulture);
            }
        }
        
        internal static string Responsable_AutresEmails {
            get {
                return ResourceManager.GetString("Responsable_AutresEmails", resourceCulture);
            }
        }
        
        internal static string Responsable_DoubleClic {
            get {
                return ResourceManager.GetString("Responsable_DoubleClic", resourceCulture);
            }
        }
        
        internal static string Responsable_EmailAvertissements {
            get {
                return ResourceManager.GetString("Responsable_EmailAvertissements", resourceCulture);
            }
        }
        
        internal static string Responsable_FicheCompleteAide {
            get {
                return ResourceManager.GetString("Responsable_FicheCompleteAide", resourceCulture);
            }
        }
        
        internal static string Responsable_FicheDuResponsable {
            get {
                return ResourceManager.GetString("Responsable_FicheDuResponsable", resourceCulture);
            }
        }
        
        internal static string Responsable_Nouveau {
            get {
                return ResourceManager.GetString("Responsable_Nouveau", resourceCulture);
            }
        }
        
        internal static string Responsable_Pluriel {
            get {
                return ResourceManager.GetString("Responsable_Pluriel", resourceCulture);
            }
        }
        
        internal static string Responsable_Singulier {
            get {
                return ResourceManager.GetString("Responsable_Singulier", resourceCulture);
            }
        }
        
        internal static string Responsable_Telephone {
            get {
                return ResourceManager.GetString("Responsable_Telephone", resourceCulture);
            }
        }
        
        internal static string Rimp_Aide {
            get {
                return ResourceManager.GetString("Rimp_Aide", resourceCulture);
            }
        }
        
        internal static string Rimp_Banque {
            get {
                return ResourceManager.GetString("Rimp_Banque", resourceCulture);
            }
        }
        
        internal static string Rimp_Carte {
            get {
                return ResourceManager.GetString("Rimp_Carte", resourceCulture);
            }
        }
        
        internal static string Rimp_Compte {
            get {
                return ResourceManager.GetString("Rimp_Compte", resourceCulture);
            }
        }
        
        internal static string Rimp_Debut {
            get {
                return ResourceManager.GetString("Rimp_Debut", resourceCulture);
            }
        }
        
        internal static string Rimp_Fin {
            get {
                return ResourceManager.GetString("Rimp_Fin", resourceCulture);
            }
        }
        
        internal static string Rimp_Lignes {
            get {
                return ResourceManager.GetString("Rimp_Lignes", resourceCulture);
            }
        }
        
        internal static string Rimp_Resume {
            get {
                return ResourceManager.GetString("Rimp_Resume", resourceCulture);
            }
        }
        
        internal static string Rimp_Titre {
            get {
                return ResourceManager.GetString("Rimp_Titre", resourceCulture);
            }
        }
        
        internal static string RMV_Auto {
            get {
                return ResourceManager.GetString("RMV_Auto", resourceCulture);
            }
        }
        
        internal static string RMV_AutoAide {
            get {
                return ResourceManager.GetString("RMV_AutoAide", resourceCulture);
            }
        }
        
        internal static string RMV_AutoDepart {
            get {
                return ResourceManager.GetString("RMV_AutoDepart", resourceCulture);
            }
        }
        
        internal static string RMV_AutoRecherche {
            get {
                return ResourceManager.GetString("RMV_AutoRecherche", resourceCulture);
            }
        }
        
        internal static string RMV_AutoRien {
            get {
                return ResourceManager.GetString("RMV_AutoRien", resourceCulture);
            }
        }
        
        internal static string RMV_AutoTiers {
            get {
                return ResourceManager.GetString("RMV_AutoTiers", resourceCulture);
            }
        }
        
        internal static string RMV_Avoir {
            get {
                return ResourceManager.GetString("RMV_Avoir", resourceCulture);
            }
        }
        
        internal static string RMV_AvoirConfirmer {
            get {
                return ResourceManager.GetString("RMV_AvoirConfirmer", resourceCulture);
            }
        }
        
        internal static string RMV_AvoirSeul {
            get {
                return ResourceManager.GetString("RMV_AvoirSeul", resourceCulture);
            }
        }
        
        internal static string RMV_Calcul {
            get {
                return ResourceManager.GetString("RMV_Calcul", resourceCulture);
            }
        }
        
        internal static string RMV_ClientDevine {
            get {
                return ResourceManager.GetString("RMV_ClientDevine", resourceCulture);
            }
        }
        
        internal static string RMV_CocherUn {
            get {
                return ResourceManager.GetString("RMV_CocherUn", resourceCulture);
            }
        }
        
        internal static string RMV_Commande {
            get {
                return ResourceManager.GetString("RMV_Commande", resourceCulture);
            }
        }
        
        internal static string RMV_CompensationConfirmer {
            get {
                return ResourceManager.GetString("RMV_CompensationConfirmer", resourceCulture);
            }
        }
        
        internal static string RMV_CompensationImpossible {
            get {
                return ResourceManager.GetString("RMV_CompensationImpossible", resourceCulture);
            }
        }
        
        internal static string RMV_CompteCourant {
            get {
                return ResourceManager.GetString("RMV_CompteCourant", resourceCulture);
            }
        }
        
        internal static string RMV_Facture {
            get {
                return ResourceManager.GetString("RMV_Facture", resourceCulture);
            }
        }
        
        internal static string RMV_FournisseurDevine {
            get {
                return ResourceManager.GetString("RMV_FournisseurDevine", resourceCulture);
            }
        }
        
        internal static string RMV_Impot {
            get {
                return ResourceManager.GetString("RMV_Impot", resourceCulture);
            }
        }
        
        internal static string RMV_Imprime {
            get {
                return ResourceManager.GetString("RMV_Imprime", resourceCulture);
            }
        }
        
        internal static string RMV_MemeSens {
            get {
                return ResourceManager.GetString("RMV_MemeSens", resourceCulture);
            }
        }
        
        internal static string RMV_PartiellementSolde {
            get {
                return ResourceManager.GetString("RMV_PartiellementSolde", resourceCulture);
            }
        }
        
        internal static string RMV_Pourquoi {
            get {
                return ResourceManager.GetString("RMV_Pourquoi", resourceCulture);
            }
        }
        
        internal static string RMV_PqAppris {
            get {
                return ResourceManager.GetString("RMV_PqAppris", resourceCulture);
            }
        }
        
        internal static string RMV_PqAucunNomBanque {
            get {
                return ResourceManager.GetString("RMV_PqAucunNomBanque", resourceCulture);
            }
        }
        
        internal static string RMV_PqFournisseur {
            get {
                return ResourceManager.GetString("RMV_PqFournisseur", resourceCulture);
            }
        }
        
        internal static string RMV_PqLibelle {
            get {
                return ResourceManager.GetString("RMV_PqLibelle", resourceCulture);
            }
        }
        
        internal static string RMV_PqMontant {
            get {
                return ResourceManager.GetString("RMV_PqMontant", resourceCulture);
            }
        }
        
        internal static string RMV_PqNom {
            get {
                return ResourceManager.GetString("RMV_PqNom", resourceCulture);
            }
        }
        
        internal static string RMV_PqNomsBanque {
            get {
                return ResourceManager.GetString("RMV_PqNomsBanque", resourceCulture);
            }
        }
        
        internal static string RMV_PqNote {
            get {
                return ResourceManager.GetString("RMV_PqNote", resourceCulture);
            }
        }
        
        internal static string RMV_PqOuvrirFournisseur {
            get {
                return ResourceManager.GetString("RMV_PqOuvrirFournisseur", resourceCulture);
            }
        }
        
        internal static string RMV_PqPourquoi {
            get {
                return ResourceManager.GetString("RMV_PqPourquoi", resourceCulture);
            }
        }
        
        internal static string RMV_PqRetirerNote {
            get {
                return ResourceManager.GetString("RMV_PqRetirerNote", resourceCulture);
            }
        }
        
        internal static string RMV_PqRien {
            get {
                return ResourceManager.GetString("RMV_PqRien", resourceCulture);
            }
        }
        
        internal static string RMV_PqRienAucun {
            get {
                return ResourceManager.GetString("RMV_PqRienAucun", resourceCulture);
            }
        }
        
        internal static string RMV_PqTitre {
            get {
                return ResourceManager.GetString("RMV_PqTitre", resourceCulture);
            }
        }
        
        internal static string RMV_PqTitreAucun {
            get {
                return ResourceManager.GetString("RMV_PqTitreAucun", resourceCulture);
            }
        }
        
        internal static string RMV_PqVille {
            get {
                return ResourceManager.GetString("RMV_PqVille", resourceCulture);
            }
        }
        
        internal static string RMV_PropArreter {
            get {
                return ResourceManager.GetString("RMV_PropArreter", resourceCulture);
            }
        }
    }
}
