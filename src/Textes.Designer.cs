namespace DalsaLix;


internal partial class T {
    
    internal static string Env_SansResponsable {
        get {
            return ResourceManager.GetString("Env_SansResponsable", resourceCulture);
        }
    }
    
    internal static string Env_SuiviCree {
        get {
            return ResourceManager.GetString("Env_SuiviCree", resourceCulture);
        }
    }
    
    internal static string Env_Titre {
        get {
            return ResourceManager.GetString("Env_Titre", resourceCulture);
        }
    }
    
    internal static string Err_BaseNonAJour {
        get {
            return ResourceManager.GetString("Err_BaseNonAJour", resourceCulture);
        }
    }
    
    internal static string Err_ChantierSansSalarie {
        get {
            return ResourceManager.GetString("Err_ChantierSansSalarie", resourceCulture);
        }
    }
    
    internal static string Err_Conflit {
        get {
            return ResourceManager.GetString("Err_Conflit", resourceCulture);
        }
    }
    
    internal static string Err_EstBulletin {
        get {
            return ResourceManager.GetString("Err_EstBulletin", resourceCulture);
        }
    }
    
    internal static string Err_Identifiants {
        get {
            return ResourceManager.GetString("Err_Identifiants", resourceCulture);
        }
    }
    
    internal static string Err_Injoignable {
        get {
            return ResourceManager.GetString("Err_Injoignable", resourceCulture);
        }
    }
    
    internal static string Err_LectureServeur {
        get {
            return ResourceManager.GetString("Err_LectureServeur", resourceCulture);
        }
    }
    
    internal static string Err_LectureServeurLent {
        get {
            return ResourceManager.GetString("Err_LectureServeurLent", resourceCulture);
        }
    }
    
    internal static string Err_LectureSeule {
        get {
            return ResourceManager.GetString("Err_LectureSeule", resourceCulture);
        }
    }
    
    internal static string Err_MiseAJourRequise {
        get {
            return ResourceManager.GetString("Err_MiseAJourRequise", resourceCulture);
        }
    }
    
    internal static string Err_NumeroExiste {
        get {
            return ResourceManager.GetString("Err_NumeroExiste", resourceCulture);
        }
    }
    
    internal static string Err_PdfVolumineux {
        get {
            return ResourceManager.GetString("Err_PdfVolumineux", resourceCulture);
        }
    }
    
    internal static string Err_ReponseIllisible {
        get {
            return ResourceManager.GetString("Err_ReponseIllisible", resourceCulture);
        }
    }
    
    internal static string Err_ScanOcrBulletin {
        get {
            return ResourceManager.GetString("Err_ScanOcrBulletin", resourceCulture);
        }
    }
    
    internal static string Err_ScanOcrVirement {
        get {
            return ResourceManager.GetString("Err_ScanOcrVirement", resourceCulture);
        }
    }
    
    internal static string Err_Serveur {
        get {
            return ResourceManager.GetString("Err_Serveur", resourceCulture);
        }
    }
    
    internal static string Err_TropEssais {
        get {
            return ResourceManager.GetString("Err_TropEssais", resourceCulture);
        }
    }
    
    internal static string Err_TropGrand {
        get {
            return ResourceManager.GetString("Err_TropGrand", resourceCulture);
        }
    }
    
    internal static string Err_Trousseau {
        get {
            return ResourceManager.GetString("Err_Trousseau", resourceCulture);
        }
    }
    
    internal static string Err_Utilise {
        get {
            return ResourceManager.GetString("Err_Utilise", resourceCulture);
        }
    }
    
    internal static string Exp_Aide {
        get {
            return ResourceManager.GetString("Exp_Aide", resourceCulture);
        }
    }
    
    internal static string Exp_AnalyseAnnulee {
        get {
            return ResourceManager.GetString("Exp_AnalyseAnnulee", resourceCulture);
        }
    }
    
    internal static string Exp_Analyser {
        get {
            return ResourceManager.GetString("Exp_Analyser", resourceCulture);
        }
    }
    
    internal static string Exp_AnalyserInfo {
        get {
            return ResourceManager.GetString("Exp_AnalyserInfo", resourceCulture);
        }
    }
    
    internal static string Exp_Annule {
        get {
            return ResourceManager.GetString("Exp_Annule", resourceCulture);
        }
    }
    
    internal static string Exp_Au {
        get {
            return ResourceManager.GetString("Exp_Au", resourceCulture);
        }
    }
    
    internal static string Exp_AucuneErreur {
        get {
            return ResourceManager.GetString("Exp_AucuneErreur", resourceCulture);
        }
    }
    
    internal static string Exp_Avancement {
        get {
            return ResourceManager.GetString("Exp_Avancement", resourceCulture);
        }
    }
    
    internal static string Exp_Bilan {
        get {
            return ResourceManager.GetString("Exp_Bilan", resourceCulture);
        }
    }
    
    internal static string Exp_ChoisirDossier {
        get {
            return ResourceManager.GetString("Exp_ChoisirDossier", resourceCulture);
        }
    }
    
    internal static string Exp_Classeur {
        get {
            return ResourceManager.GetString("Exp_Classeur", resourceCulture);
        }
    }
    
    internal static string Exp_ColDate {
        get {
            return ResourceManager.GetString("Exp_ColDate", resourceCulture);
        }
    }
    
    internal static string Exp_ColEcart {
        get {
            return ResourceManager.GetString("Exp_ColEcart", resourceCulture);
        }
    }
    
    internal static string Exp_ColElement {
        get {
            return ResourceManager.GetString("Exp_ColElement", resourceCulture);
        }
    }
    
    internal static string Exp_ColErreur {
        get {
            return ResourceManager.GetString("Exp_ColErreur", resourceCulture);
        }
    }
    
    internal static string Exp_ColTtc {
        get {
            return ResourceManager.GetString("Exp_ColTtc", resourceCulture);
        }
    }
    
    internal static string Exp_ColType {
        get {
            return ResourceManager.GetString("Exp_ColType", resourceCulture);
        }
    }
    
    internal static string Exp_Du {
        get {
            return ResourceManager.GetString("Exp_Du", resourceCulture);
        }
    }
    
    internal static string Exp_Exporter {
        get {
            return ResourceManager.GetString("Exp_Exporter", resourceCulture);
        }
    }
    
    internal static string Exp_NErreurs {
        get {
            return ResourceManager.GetString("Exp_NErreurs", resourceCulture);
        }
    }
    
    internal static string Exp_NonMarques {
        get {
            return ResourceManager.GetString("Exp_NonMarques", resourceCulture);
        }
    }
    
    internal static string Exp_NonRapprochees {
        get {
            return ResourceManager.GetString("Exp_NonRapprochees", resourceCulture);
        }
    }
    
    internal static string Exp_Numerotation {
        get {
            return ResourceManager.GetString("Exp_Numerotation", resourceCulture);
        }
    }
    
    internal static string Exp_Numerotees {
        get {
            return ResourceManager.GetString("Exp_Numerotees", resourceCulture);
        }
    }
    
    internal static string Exp_RienEnregistre {
        get {
            return ResourceManager.GetString("Exp_RienEnregistre", resourceCulture);
        }
    }
    
    internal static string Exp_SansPdf {
        get {
            return ResourceManager.GetString("Exp_SansPdf", resourceCulture);
        }
    }
    
    internal static string Exp_Titre {
        get {
            return ResourceManager.GetString("Exp_Titre", resourceCulture);
        }
    }
    
    internal static string Exp_TypeBulletin {
        get {
            return ResourceManager.GetString("Exp_TypeBulletin", resourceCulture);
        }
    }
    
    internal static string Exp_TypeCompteCourant {
        get {
            return ResourceManager.GetString("Exp_TypeCompteCourant", resourceCulture);
        }
    }
    
    internal static string Exp_TypeFacture {
        get {
            return ResourceManager.GetString("Exp_TypeFacture", resourceCulture);
        }
    }
    
    internal static string Exp_TypeImpot {
        get {
            return ResourceManager.GetString("Exp_TypeImpot", resourceCulture);
        }
    }
    
    internal static string Fcl_ChoisirClient {
        get {
            return ResourceManager.GetString("Fcl_ChoisirClient", resourceCulture);
        }
    }
    
    internal static string Fcl_ClientExistant {
        get {
            return ResourceManager.GetString("Fcl_ClientExistant", resourceCulture);
        }
    }
    
    internal static string Fcl_Menu {
        get {
            return ResourceManager.GetString("Fcl_Menu", resourceCulture);
        }
    }
    
    internal static string Fcl_NouveauClient {
        get {
            return ResourceManager.GetString("Fcl_NouveauClient", resourceCulture);
        }
    }
    
    internal static string Fcl_Question {
        get {
            return ResourceManager.GetString("Fcl_Question", resourceCulture);
        }
    }
    
    internal static string Fcl_SansFraisGeneraux {
        get {
            return ResourceManager.GetString("Fcl_SansFraisGeneraux", resourceCulture);
        }
    }
    
    internal static string Fcl_Titre {
        get {
            return ResourceManager.GetString("Fcl_Titre", resourceCulture);
        }
    }
    
    internal static string Fen_CarteDates {
        get {
            return ResourceManager.GetString("Fen_CarteDates", resourceCulture);
        }
    }
    
    internal static string Fen_CarteDeja {
        get {
            return ResourceManager.GetString("Fen_CarteDeja", resourceCulture);
        }
    }
    
    internal static string Fen_CarteFin {
        get {
            return ResourceManager.GetString("Fen_CarteFin", resourceCulture);
        }
    }
    
    internal static string Fen_CarteImportee {
        get {
            return ResourceManager.GetString("Fen_CarteImportee", resourceCulture);
        }
    }
    
    internal static string Fen_CartePaiements {
        get {
            return ResourceManager.GetString("Fen_CartePaiements", resourceCulture);
        }
    }
    
    internal static string Fen_CarteRemplaces {
        get {
            return ResourceManager.GetString("Fen_CarteRemplaces", resourceCulture);
        }
    }
    
    internal static string Fen_ChoisirPdf {
        get {
            return ResourceManager.GetString("Fen_ChoisirPdf", resourceCulture);
        }
    }
    
    internal static string Fen_ChoisirPdfs {
        get {
            return ResourceManager.GetString("Fen_ChoisirPdfs", resourceCulture);
        }
    }
    
    internal static string Fen_EnregistrerPdf {
        get {
            return ResourceManager.GetString("Fen_EnregistrerPdf", resourceCulture);
        }
    }
    
    internal static string Fen_EnregistrementImpossible {
        get {
            return ResourceManager.GetString("Fen_EnregistrementImpossible", resourceCulture);
        }
    }
    
    internal static string Fen_ImportImpossible {
        get {
            return ResourceManager.GetString("Fen_ImportImpossible", resourceCulture);
        }
    }
    
    internal static string Fen_Norma43Coupe {
        get {
            return ResourceManager.GetString("Fen_Norma43Coupe", resourceCulture);
        }
    }
    
    internal static string Fen_RattachementAnnule {
        get {
            return ResourceManager.GetString("Fen_RattachementAnnule", resourceCulture);
        }
    }
    
    internal static string Fen_RattachementAutres {
        get {
            return ResourceManager.GetString("Fen_RattachementAutres", resourceCulture);
        }
    }
    
    internal static string Fen_RattachementConfirmer {
        get {
            return ResourceManager.GetString("Fen_RattachementConfirmer", resourceCulture);
        }
    }
    
    internal static string Fen_RattachementFait {
        get {
            return ResourceManager.GetString("Fen_RattachementFait", resourceCulture);
        }
    }
    
    internal static string Fen_RattachementRien {
        get {
            return ResourceManager.GetString("Fen_RattachementRien", resourceCulture);
        }
    }
    
    internal static string Fen_Rattacher {
        get {
            return ResourceManager.GetString("Fen_Rattacher", resourceCulture);
        }
    }
    
    internal static string Fen_ReleveCompte {
        get {
            return ResourceManager.GetString("Fen_ReleveCompte", resourceCulture);
        }
    }
    
    internal static string Fen_ReleveDejaCarte {
        get {
            return ResourceManager.GetString("Fen_ReleveDejaCarte", resourceCulture);
        }
    }
    
    internal static string Fen_ReleveDejaPresents {
        get {
            return ResourceManager.GetString("Fen_ReleveDejaPresents", resourceCulture);
        }
    }
    
    internal static string Fen_ReleveImporte {
        get {
            return ResourceManager.GetString("Fen_ReleveImporte", resourceCulture);
        }
    }
    
    internal static string Fen_ReleveSolde {
        get {
            return ResourceManager.GetString("Fen_ReleveSolde", resourceCulture);
        }
    }
    
    internal static string Fen_UnDevisALaFois {
        get {
            return ResourceManager.GetString("Fen_UnDevisALaFois", resourceCulture);
        }
    }
    
    internal static string Fer_Aide {
        get {
            return ResourceManager.GetString("Fer_Aide", resourceCulture);
        }
    }
    
    internal static string Fer_Ajouter {
        get {
            return ResourceManager.GetString("Fer_Ajouter", resourceCulture);
        }
    }
    
    internal static string Fer_Annee {
        get {
            return ResourceManager.GetString("Fer_Annee", resourceCulture);
        }
    }
    
    internal static string Fer_NomFete {
        get {
            return ResourceManager.GetString("Fer_NomFete", resourceCulture);
        }
    }
    
    internal static string Fer_Proposer {
        get {
            return ResourceManager.GetString("Fer_Proposer", resourceCulture);
        }
    }
    
    internal static string Fer_ProposerAide {
        get {
            return ResourceManager.GetString("Fer_ProposerAide", resourceCulture);
        }
    }
    
    internal static string Fer_Proposes {
        get {
            return ResourceManager.GetString("Fer_Proposes", resourceCulture);
        }
    }
    
    internal static string Fer_SansInternet {
        get {
            return ResourceManager.GetString("Fer_SansInternet", resourceCulture);
        }
    }
    
    internal static string FF_AnalyseBilan {
        get {
            return ResourceManager.GetString("FF_AnalyseBilan", resourceCulture);
        }
    }
    
    internal static string FF_AnalyseEnCours {
        get {
            return ResourceManager.GetString("FF_AnalyseEnCours", resourceCulture);
        }
    }
    
    internal static string FF_AnalyseErreurs {
        get {
            return ResourceManager.GetString("FF_AnalyseErreurs", resourceCulture);
        }
    }
    
    internal static string FF_AnalyserPdf {
        get {
            return ResourceManager.GetString("FF_AnalyserPdf", resourceCulture);
        }
    }
    
    internal static string FF_PayePerso {
        get {
            return ResourceManager.GetString("FF_PayePerso", resourceCulture);
        }
    }
    
    internal static string FF_PayePersoAide {
        get {
            return ResourceManager.GetString("FF_PayePersoAide", resourceCulture);
        }
    }
    
    internal static string FF_PayePersoConfirmer {
        get {
            return ResourceManager.GetString("FF_PayePersoConfirmer", resourceCulture);
        }
    }
    
    internal static string FF_VerifieOk {
        get {
            return ResourceManager.GetString("FF_VerifieOk", resourceCulture);
        }
    }
    
    internal static string FF_VerifieOkAide {
        get {
            return ResourceManager.GetString("FF_VerifieOkAide", resourceCulture);
        }
    }
    
    internal static string Fiche_HorsConnexion {
        get {
            return ResourceManager.GetString("Fiche_HorsConnexion", resourceCulture);
        }
    }
    
    internal static string Fiche_LectureSeule {
        get {
            return ResourceManager.GetString("Fiche_LectureSeule", resourceCulture);
        }
    }
    
    internal static string Four_AJour {
        get {
            return ResourceManager.GetString("Four_AJour", resourceCulture);
        }
    }
    
    internal static string Four_APayer {
        get {
            return ResourceManager.GetString("Four_APayer", resourceCulture);
        }
    }
    
    internal static string Four_AucunDansListe {
        get {
            return ResourceManager.GetString("Four_AucunDansListe", resourceCulture);
        }
    }
    
    internal static string Four_ListeAide {
        get {
            return ResourceManager.GetString("Four_ListeAide", resourceCulture);
        }
    }
    
    internal static string Four_ListePotentiels {
        get {
            return ResourceManager.GetString("Four_ListePotentiels", resourceCulture);
        }
    }
    
    internal static string Four_ListeTous {
        get {
            return ResourceManager.GetString("Four_ListeTous", resourceCulture);
        }
    }
    
    internal static string Foyer_Abonne {
        get {
            return ResourceManager.GetString("Foyer_Abonne", resourceCulture);
        }
    }
    
    internal static string Foyer_Abonnement {
        get {
            return ResourceManager.GetString("Foyer_Abonnement", resourceCulture);
        }
    }
    
    internal static string Foyer_AbonnementAide {
        get {
            return ResourceManager.GetString("Foyer_AbonnementAide", resourceCulture);
        }
    }
    
    internal static string Foyer_AbonnementFait {
        get {
            return ResourceManager.GetString("Foyer_AbonnementFait", resourceCulture);
        }
    }
    
    internal static string Foyer_Aides {
        get {
            return ResourceManager.GetString("Foyer_Aides", resourceCulture);
        }
    }
    
    internal static string Foyer_Annuler {
        get {
            return ResourceManager.GetString("Foyer_Annuler", resourceCulture);
        }
    }
    
    internal static string Foyer_Appli {
        get {
            return ResourceManager.GetString("Foyer_Appli", resourceCulture);
        }
    }
    
    internal static string Foyer_Assister {
        get {
            return ResourceManager.GetString("Foyer_Assister", resourceCulture);
        }
    }
    
    internal static string Foyer_Bloque {
        get {
            return ResourceManager.GetString("Foyer_Bloque", resourceCulture);
        }
    }
    
    internal static string Foyer_Compte {
        get {
            return ResourceManager.GetString("Foyer_Compte", resourceCulture);
        }
    }
    
    internal static string Foyer_Confirmer {
        get {
            return ResourceManager.GetString("Foyer_Confirmer", resourceCulture);
        }
    }
    
    internal static string Foyer_ConfirmerBloquer {
        get {
            return ResourceManager.GetString("Foyer_ConfirmerBloquer", resourceCulture);
        }
    }
    
    internal static string Foyer_Connexions {
        get {
            return ResourceManager.GetString("Foyer_Connexions", resourceCulture);
        }
    }
    
    internal static string Foyer_Creee {
        get {
            return ResourceManager.GetString("Foyer_Creee", resourceCulture);
        }
    }
    
    internal static string Foyer_Entrees {
        get {
            return ResourceManager.GetString("Foyer_Entrees", resourceCulture);
        }
    }
    
    internal static string Foyer_Essai {
        get {
            return ResourceManager.GetString("Foyer_Essai", resourceCulture);
        }
    }
    
    internal static string Foyer_Membres {
        get {
            return ResourceManager.GetString("Foyer_Membres", resourceCulture);
        }
    }
    
    internal static string Foyer_Migration015 {
        get {
            return ResourceManager.GetString("Foyer_Migration015", resourceCulture);
        }
    }
    
    internal static string Foyer_Migration016 {
        get {
            return ResourceManager.GetString("Foyer_Migration016", resourceCulture);
        }
    }
    
    internal static string Foyer_Presentee {
        get {
            return ResourceManager.GetString("Foyer_Presentee", resourceCulture);
        }
    }
    
    internal static string Foyer_SousTitre {
        get {
            return ResourceManager.GetString("Foyer_SousTitre", resourceCulture);
        }
    }
    
    internal static string Foyer_Titre {
        get {
            return ResourceManager.GetString("Foyer_Titre", resourceCulture);
        }
    }
    
    internal static string Foyer_Verifie {
        get {
            return ResourceManager.GetString("Foyer_Verifie", resourceCulture);
        }
    }
    
    internal static string Frais_Aide {
        get {
            return ResourceManager.GetString("Frais_Aide", resourceCulture);
        }
    }
    
    internal static string Frais_Libelle {
        get {
            return ResourceManager.GetString("Frais_Libelle", resourceCulture);
        }
    }
    
    internal static string Fus_Contenu {
        get {
            return ResourceManager.GetString("Fus_Contenu", resourceCulture);
        }
    }
    
    internal static string Fus_Doublons {
        get {
            return ResourceManager.GetString("Fus_Doublons", resourceCulture);
        }
    }
    
    internal static string Fus_EnModification {
        get {
            return ResourceManager.GetString("Fus_EnModification", resourceCulture);
        }
    }
    
    internal static string Fus_Garder {
        get {
            return ResourceManager.GetString("Fus_Garder", resourceCulture);
        }
    }
    
    internal static string Fus_MemeContact {
        get {
            return ResourceManager.GetString("Fus_MemeContact", resourceCulture);
        }
    }
    
    internal static string Fus_Menu {
        get {
            return ResourceManager.GetString("Fus_Menu", resourceCulture);
        }
    }
    
    internal static string Fus_Question {
        get {
            return ResourceManager.GetString("Fus_Question", resourceCulture);
        }
    }
    
    internal static string Gestor_Supprimer {
        get {
            return ResourceManager.GetString("Gestor_Supprimer", resourceCulture);
        }
    }
    
    internal static string Gestor_SupprimerQuestion {
        get {
            return ResourceManager.GetString("Gestor_SupprimerQuestion", resourceCulture);
        }
    }
    
    internal static string Grille_AbsencesAnnee {
        get {
            return ResourceManager.GetString("Grille_AbsencesAnnee", resourceCulture);
        }
    }
    
    internal static string Grille_ActionsEnCours {
        get {
            return ResourceManager.GetString("Grille_ActionsEnCours", resourceCulture);
        }
    }
    
    internal static string Grille_ActionsProspect {
        get {
            return ResourceManager.GetString("Grille_ActionsProspect", resourceCulture);
        }
    }
    
    internal static string Grille_ActionsSuiviEnCours {
        get {
            return ResourceManager.GetString("Grille_ActionsSuiviEnCours", resourceCulture);
        }
    }
    
    internal static string Grille_ARapprocher {
        get {
            return ResourceManager.GetString("Grille_ARapprocher", resourceCulture);
        }
    }
    
    internal static string Grille_Budget {
        get {
            return ResourceManager.GetString("Grille_Budget", resourceCulture);
        }
    }
    
    internal static string Grille_BulletinsRecents {
        get {
            return ResourceManager.GetString("Grille_BulletinsRecents", resourceCulture);
        }
    }
    
    internal static string Grille_BulletinsSalarie {
        get {
            return ResourceManager.GetString("Grille_BulletinsSalarie", resourceCulture);
        }
    }
    
    internal static string Grille_ChantiersDe {
        get {
            return ResourceManager.GetString("Grille_ChantiersDe", resourceCulture);
        }
    }
    
    internal static string Grille_CommandesAFacturer {
        get {
            return ResourceManager.GetString("Grille_CommandesAFacturer", resourceCulture);
        }
    }
    
    internal static string Grille_CommandesCategorie {
        get {
            return ResourceManager.GetString("Grille_CommandesCategorie", resourceCulture);
        }
    }
    
    internal static string Grille_CommandesChantier {
        get {
            return ResourceManager.GetString("Grille_CommandesChantier", resourceCulture);
        }
    }
    
    internal static string Grille_CommandesDe {
        get {
            return ResourceManager.GetString("Grille_CommandesDe", resourceCulture);
        }
    }
    
    internal static string Grille_CommandesEnCours {
        get {
            return ResourceManager.GetString("Grille_CommandesEnCours", resourceCulture);
        }
    }
    
    internal static string Grille_CommandesFacture {
        get {
            return ResourceManager.GetString("Grille_CommandesFacture", resourceCulture);
        }
    }
    
    internal static string Grille_DemandesPrix {
        get {
            return ResourceManager.GetString("Grille_DemandesPrix", resourceCulture);
        }
    }
    
    internal static string Grille_DemandesPrixToutes {
        get {
            return ResourceManager.GetString("Grille_DemandesPrixToutes", resourceCulture);
        }
    }
    
    internal static string Grille_DepensesAnnee {
        get {
            return ResourceManager.GetString("Grille_DepensesAnnee", resourceCulture);
        }
    }
    
    internal static string Grille_DepensesParAnnee {
        get {
            return ResourceManager.GetString("Grille_DepensesParAnnee", resourceCulture);
        }
    }
    
    internal static string Grille_DepensesParCategorie {
        get {
            return ResourceManager.GetString("Grille_DepensesParCategorie", resourceCulture);
        }
    }
    
    internal static string Grille_DevisClientsEnCours {
        get {
            return ResourceManager.GetString("Grille_DevisClientsEnCours", resourceCulture);
        }
    }
    
    internal static string Grille_DevisDe {
        get {
            return ResourceManager.GetString("Grille_DevisDe", resourceCulture);
        }
    }
    
    internal static string Grille_DevisNonRefuses {
        get {
            return ResourceManager.GetString("Grille_DevisNonRefuses", resourceCulture);
        }
    }
    
    internal static string Grille_DevisProspect {
        get {
            return ResourceManager.GetString("Grille_DevisProspect", resourceCulture);
        }
    }
    
    internal static string Grille_DevisProspectsEnCours {
        get {
            return ResourceManager.GetString("Grille_DevisProspectsEnCours", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesCategorie {
        get {
            return ResourceManager.GetString("Grille_FacturesCategorie", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesClientsChantier {
        get {
            return ResourceManager.GetString("Grille_FacturesClientsChantier", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesClientsDuChantier {
        get {
            return ResourceManager.GetString("Grille_FacturesClientsDuChantier", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesCommande {
        get {
            return ResourceManager.GetString("Grille_FacturesCommande", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesDe {
        get {
            return ResourceManager.GetString("Grille_FacturesDe", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesDevis {
        get {
            return ResourceManager.GetString("Grille_FacturesDevis", resourceCulture);
        }
    }
    
    internal static string Grille_FacturesFournisseursChantier {
        get {
            return ResourceManager.GetString("Grille_FacturesFournisseursChantier", resourceCulture);
        }
    }
    
    internal static string Grille_FournisseursCategorie {
        get {
            return ResourceManager.GetString("Grille_FournisseursCategorie", resourceCulture);
        }
    }
    
    internal static string Grille_HeuresCategorie {
        get {
            return ResourceManager.GetString("Grille_HeuresCategorie", resourceCulture);
        }
    }
    
    internal static string Grille_HeuresMois {
        get {
            return ResourceManager.GetString("Grille_HeuresMois", resourceCulture);
        }
    }
    
    internal static string Grille_HeuresSalarie {
        get {
            return ResourceManager.GetString("Grille_HeuresSalarie", resourceCulture);
        }
    }
    
    internal static string Grille_LignesDocument {
        get {
            return ResourceManager.GetString("Grille_LignesDocument", resourceCulture);
        }
    }
    
    internal static string Grille_LignesFacture {
        get {
            return ResourceManager.GetString("Grille_LignesFacture", resourceCulture);
        }
    }
    
    internal static string Grille_Mouvements {
        get {
            return ResourceManager.GetString("Grille_Mouvements", resourceCulture);
        }
    }
    
    internal static string Grille_MouvementsProposes {
        get {
            return ResourceManager.GetString("Grille_MouvementsProposes", resourceCulture);
        }
    }
    
    internal static string Grille_PaiementsBulletin {
        get {
            return ResourceManager.GetString("Grille_PaiementsBulletin", resourceCulture);
        }
    }
    
    internal static string Grille_PaiementsSalarie {
        get {
            return ResourceManager.GetString("Grille_PaiementsSalarie", resourceCulture);
        }
    }
    
    internal static string Grille_PaiementsSansFacture {
        get {
            return ResourceManager.GetString("Grille_PaiementsSansFacture", resourceCulture);
        }
    }
    
    internal static string Grille_ProspectsEnCours {
        get {
            return ResourceManager.GetString("Grille_ProspectsEnCours", resourceCulture);
        }
    }
    
    internal static string Grille_ReglementsCommande {
        get {
            return ResourceManager.GetString("Grille_ReglementsCommande", resourceCulture);
        }
    }
    
    internal static string Grille_ReglementsDe {
        get {
            return ResourceManager.GetString("Grille_ReglementsDe", resourceCulture);
        }
    }
    
    internal static string Grille_ReglementsFacture {
        get {
            return ResourceManager.GetString("Grille_ReglementsFacture", resourceCulture);
        }
    }
    
    internal static string Grille_Repartition {
        get {
            return ResourceManager.GetString("Grille_Repartition", resourceCulture);
        }
    }
    
    internal static string Grille_TousDevisClients {
        get {
            return ResourceManager.GetString("Grille_TousDevisClients", resourceCulture);
        }
    }
    
    internal static string Grille_TousDevisProspects {
        get {
            return ResourceManager.GetString("Grille_TousDevisProspects", resourceCulture);
        }
    }
    
    internal static string Grille_TousMouvements {
        get {
            return ResourceManager.GetString("Grille_TousMouvements", resourceCulture);
        }
    }
    
    internal static string Grille_TousProspects {
        get {
            return ResourceManager.GetString("Grille_TousProspects", resourceCulture);
        }
    }
    
    internal static string Grille_ToutesActionsSuivi {
        get {
            return ResourceManager.GetString("Grille_ToutesActionsSuivi", resourceCulture);
        }
    }
    
    internal static string Heu_Aide {
        get {
            return ResourceManager.GetString("Heu_Aide", resourceCulture);
        }
    }
    
    internal static string Heu_Compte {
        get {
            return ResourceManager.GetString("Heu_Compte", resourceCulture);
        }
    }
    
    internal static string Heu_Cout {
        get {
            return ResourceManager.GetString("Heu_Cout", resourceCulture);
        }
    }
    
    internal static string Heu_CoutFacturable {
        get {
            return ResourceManager.GetString("Heu_CoutFacturable", resourceCulture);
        }
    }
    
    internal static string Heu_FormatHeures {
        get {
            return ResourceManager.GetString("Heu_FormatHeures", resourceCulture);
        }
    }
    
    internal static string Heu_FormatJours {
        get {
            return ResourceManager.GetString("Heu_FormatJours", resourceCulture);
        }
    }
    
    internal static string Heu_Heures {
        get {
            return ResourceManager.GetString("Heu_Heures", resourceCulture);
        }
    }
    
    internal static string Heu_Jour {
        get {
            return ResourceManager.GetString("Heu_Jour", resourceCulture);
        }
    }
    
    internal static string Heu_JourPrecedent {
        get {
            return ResourceManager.GetString("Heu_JourPrecedent", resourceCulture);
        }
    }
    
    internal static string Heu_JourSuivant {
        get {
            return ResourceManager.GetString("Heu_JourSuivant", resourceCulture);
        }
    }
    
    internal static string Heu_LigneACorriger {
        get {
            return ResourceManager.GetString("Heu_LigneACorriger", resourceCulture);
        }
    }
    
    internal static string Heu_LignesACorriger {
        get {
            return ResourceManager.GetString("Heu_LignesACorriger", resourceCulture);
        }
    }
    
    internal static string Heu_Plus24 {
        get {
            return ResourceManager.GetString("Heu_Plus24", resourceCulture);
        }
    }
    
    internal static string Heu_SaisieSurChantier {
        get {
            return ResourceManager.GetString("Heu_SaisieSurChantier", resourceCulture);
        }
    }
    
    internal static string Heu_Salarie {
        get {
            return ResourceManager.GetString("Heu_Salarie", resourceCulture);
        }
    }
    
    internal static string Heu_TotalChantier {
        get {
            return ResourceManager.GetString("Heu_TotalChantier", resourceCulture);
        }
    }
    
    internal static string Heu_TotalJour {
        get {
            return ResourceManager.GetString("Heu_TotalJour", resourceCulture);
        }
    }
    
    internal static string Heu_ToutAfficher {
        get {
            return ResourceManager.GetString("Heu_ToutAfficher", resourceCulture);
        }
    }
    
    internal static string Iem_Aide {
        get {
            return ResourceManager.GetString("Iem_Aide", resourceCulture);
        }
    }
    
    internal static string Iem_AucunPdf {
        get {
            return ResourceManager.GetString("Iem_AucunPdf", resourceCulture);
        }
    }
    
    internal static string Iem_AVerifier {
        get {
            return ResourceManager.GetString("Iem_AVerifier", resourceCulture);
        }
    }
    
    internal static string Iem_AVerifierCourt {
        get {
            return ResourceManager.GetString("Iem_AVerifierCourt", resourceCulture);
        }
    }
    
    internal static string Iem_BulletinImporte {
        get {
            return ResourceManager.GetString("Iem_BulletinImporte", resourceCulture);
        }
    }
    
    internal static string Iem_BulletinOk {
        get {
            return ResourceManager.GetString("Iem_BulletinOk", resourceCulture);
        }
    }
    
    internal static string Iem_CommandeImportee {
        get {
            return ResourceManager.GetString("Iem_CommandeImportee", resourceCulture);
        }
    }
    
    internal static string Iem_CommandeOk {
        get {
            return ResourceManager.GetString("Iem_CommandeOk", resourceCulture);
        }
    }
}
