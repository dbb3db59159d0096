namespace DalsaLix {
    internal partial class T {
        
        internal static string Iem_CompteCourantImporte {
            get {
                return ResourceManager.GetString("Iem_CompteCourantImporte", resourceCulture);
            }
        }
        
        internal static string Iem_CompteCourantOk {
            get {
                return ResourceManager.GetString("Iem_CompteCourantOk", resourceCulture);
            }
        }
        
        internal static string Iem_Detail {
            get {
                return ResourceManager.GetString("Iem_Detail", resourceCulture);
            }
        }
        
        internal static string Iem_Doublon {
            get {
                return ResourceManager.GetString("Iem_Doublon", resourceCulture);
            }
        }
        
        internal static string Iem_DoublonCourt {
            get {
                return ResourceManager.GetString("Iem_DoublonCourt", resourceCulture);
            }
        }
        
        internal static string Iem_EnregistrementRefuse {
            get {
                return ResourceManager.GetString("Iem_EnregistrementRefuse", resourceCulture);
            }
        }
        
        internal static string Iem_Erreur {
            get {
                return ResourceManager.GetString("Iem_Erreur", resourceCulture);
            }
        }
        
        internal static string Iem_Expediteur {
            get {
                return ResourceManager.GetString("Iem_Expediteur", resourceCulture);
            }
        }
        
        internal static string Iem_ExpediteurAmbigu {
            get {
                return ResourceManager.GetString("Iem_ExpediteurAmbigu", resourceCulture);
            }
        }
        
        internal static string Iem_FactureImportee {
            get {
                return ResourceManager.GetString("Iem_FactureImportee", resourceCulture);
            }
        }
        
        internal static string Iem_FactureOk {
            get {
                return ResourceManager.GetString("Iem_FactureOk", resourceCulture);
            }
        }
        
        internal static string Iem_Fichier {
            get {
                return ResourceManager.GetString("Iem_Fichier", resourceCulture);
            }
        }
        
        internal static string Iem_Ignore {
            get {
                return ResourceManager.GetString("Iem_Ignore", resourceCulture);
            }
        }
        
        internal static string Iem_IgnoreCourt {
            get {
                return ResourceManager.GetString("Iem_IgnoreCourt", resourceCulture);
            }
        }
        
        internal static string Iem_Illisible {
            get {
                return ResourceManager.GetString("Iem_Illisible", resourceCulture);
            }
        }
        
        internal static string Iem_IllisibleCourt {
            get {
                return ResourceManager.GetString("Iem_IllisibleCourt", resourceCulture);
            }
        }
        
        internal static string Iem_ImportInterrompu {
            get {
                return ResourceManager.GetString("Iem_ImportInterrompu", resourceCulture);
            }
        }
        
        internal static string Iem_ImpotImporte {
            get {
                return ResourceManager.GetString("Iem_ImpotImporte", resourceCulture);
            }
        }
        
        internal static string Iem_ImpotOk {
            get {
                return ResourceManager.GetString("Iem_ImpotOk", resourceCulture);
            }
        }
        
        internal static string Iem_NonImporte {
            get {
                return ResourceManager.GetString("Iem_NonImporte", resourceCulture);
            }
        }
        
        internal static string Iem_NonImporteCourt {
            get {
                return ResourceManager.GetString("Iem_NonImporteCourt", resourceCulture);
            }
        }
        
        internal static string Iem_Rapprochement {
            get {
                return ResourceManager.GetString("Iem_Rapprochement", resourceCulture);
            }
        }
        
        internal static string Iem_RapprochementNonEnregistre {
            get {
                return ResourceManager.GetString("Iem_RapprochementNonEnregistre", resourceCulture);
            }
        }
        
        internal static string Iem_RapprochementOk {
            get {
                return ResourceManager.GetString("Iem_RapprochementOk", resourceCulture);
            }
        }
        
        internal static string Iem_Refuse {
            get {
                return ResourceManager.GetString("Iem_Refuse", resourceCulture);
            }
        }
        
        internal static string Iem_ReleveImporte {
            get {
                return ResourceManager.GetString("Iem_ReleveImporte", resourceCulture);
            }
        }
        
        internal static string Iem_ReleveOk {
            get {
                return ResourceManager.GetString("Iem_ReleveOk", resourceCulture);
            }
        }
        
        internal static string Iem_ReponseDebut {
            get {
                return ResourceManager.GetString("Iem_ReponseDebut", resourceCulture);
            }
        }
        
        internal static string Iem_ReponseErreur {
            get {
                return ResourceManager.GetString("Iem_ReponseErreur", resourceCulture);
            }
        }
        
        internal static string Iem_ReponseFin {
            get {
                return ResourceManager.GetString("Iem_ReponseFin", resourceCulture);
            }
        }
        
        internal static string Iem_Resultat {
            get {
                return ResourceManager.GetString("Iem_Resultat", resourceCulture);
            }
        }
        
        internal static string Iem_Titre {
            get {
                return ResourceManager.GetString("Iem_Titre", resourceCulture);
            }
        }
        
        internal static string Iem_TropDePdf {
            get {
                return ResourceManager.GetString("Iem_TropDePdf", resourceCulture);
            }
        }
        
        internal static string Iem_TropGros {
            get {
                return ResourceManager.GetString("Iem_TropGros", resourceCulture);
            }
        }
        
        internal static string Iem_TypeContraire {
            get {
                return ResourceManager.GetString("Iem_TypeContraire", resourceCulture);
            }
        }
        
        internal static string Imail_AdresseEnLecture {
            get {
                return ResourceManager.GetString("Imail_AdresseEnLecture", resourceCulture);
            }
        }
        
        internal static string Imail_Aide {
            get {
                return ResourceManager.GetString("Imail_Aide", resourceCulture);
            }
        }
        
        internal static string Imail_Ajouter {
            get {
                return ResourceManager.GetString("Imail_Ajouter", resourceCulture);
            }
        }
        
        internal static string Imail_AutreType {
            get {
                return ResourceManager.GetString("Imail_AutreType", resourceCulture);
            }
        }
        
        internal static string Imail_Corps {
            get {
                return ResourceManager.GetString("Imail_Corps", resourceCulture);
            }
        }
        
        internal static string Imail_Deposer {
            get {
                return ResourceManager.GetString("Imail_Deposer", resourceCulture);
            }
        }
        
        internal static string Imail_Destinataire {
            get {
                return ResourceManager.GetString("Imail_Destinataire", resourceCulture);
            }
        }
        
        internal static string Imail_Envoyer {
            get {
                return ResourceManager.GetString("Imail_Envoyer", resourceCulture);
            }
        }
        
        internal static string Imail_EnvoyerAide {
            get {
                return ResourceManager.GetString("Imail_EnvoyerAide", resourceCulture);
            }
        }
        
        internal static string Imail_Erreur {
            get {
                return ResourceManager.GetString("Imail_Erreur", resourceCulture);
            }
        }
        
        internal static string Imail_Expediteur {
            get {
                return ResourceManager.GetString("Imail_Expediteur", resourceCulture);
            }
        }
        
        internal static string Imail_Fichiers {
            get {
                return ResourceManager.GetString("Imail_Fichiers", resourceCulture);
            }
        }
        
        internal static string Imail_ImportsRecus {
            get {
                return ResourceManager.GetString("Imail_ImportsRecus", resourceCulture);
            }
        }
        
        internal static string Imail_Lots {
            get {
                return ResourceManager.GetString("Imail_Lots", resourceCulture);
            }
        }
        
        internal static string Imail_Mo {
            get {
                return ResourceManager.GetString("Imail_Mo", resourceCulture);
            }
        }
        
        internal static string Imail_NonAccepte {
            get {
                return ResourceManager.GetString("Imail_NonAccepte", resourceCulture);
            }
        }
        
        internal static string Imail_Objet {
            get {
                return ResourceManager.GetString("Imail_Objet", resourceCulture);
            }
        }
        
        internal static string Imail_Repli {
            get {
                return ResourceManager.GetString("Imail_Repli", resourceCulture);
            }
        }
        
        internal static string Imail_Retirer {
            get {
                return ResourceManager.GetString("Imail_Retirer", resourceCulture);
            }
        }
        
        internal static string Imail_SansAdresse {
            get {
                return ResourceManager.GetString("Imail_SansAdresse", resourceCulture);
            }
        }
        
        internal static string Imail_SansExpediteur {
            get {
                return ResourceManager.GetString("Imail_SansExpediteur", resourceCulture);
            }
        }
        
        internal static string Imail_Taille {
            get {
                return ResourceManager.GetString("Imail_Taille", resourceCulture);
            }
        }
        
        internal static string Imail_Titre {
            get {
                return ResourceManager.GetString("Imail_Titre", resourceCulture);
            }
        }
        
        internal static string Imail_TropGros {
            get {
                return ResourceManager.GetString("Imail_TropGros", resourceCulture);
            }
        }
        
        internal static string Imail_Type {
            get {
                return ResourceManager.GetString("Imail_Type", resourceCulture);
            }
        }
        
        internal static string Imail_TypeAuto {
            get {
                return ResourceManager.GetString("Imail_TypeAuto", resourceCulture);
            }
        }
        
        internal static string Imail_TypeCommande {
            get {
                return ResourceManager.GetString("Imail_TypeCommande", resourceCulture);
            }
        }
        
        internal static string Imail_TypeCompteCourant {
            get {
                return ResourceManager.GetString("Imail_TypeCompteCourant", resourceCulture);
            }
        }
        
        internal static string Imail_TypeImpot {
            get {
                return ResourceManager.GetString("Imail_TypeImpot", resourceCulture);
            }
        }
        
        internal static string Imail_TypeReleve {
            get {
                return ResourceManager.GetString("Imail_TypeReleve", resourceCulture);
            }
        }
        
        internal static string Imp_ActionCloturee {
            get {
                return ResourceManager.GetString("Imp_ActionCloturee", resourceCulture);
            }
        }
        
        internal static string Imp_ActionDu {
            get {
                return ResourceManager.GetString("Imp_ActionDu", resourceCulture);
            }
        }
        
        internal static string Imp_ActionProchaine {
            get {
                return ResourceManager.GetString("Imp_ActionProchaine", resourceCulture);
            }
        }
        
        internal static string Imp_ActionsSuivi {
            get {
                return ResourceManager.GetString("Imp_ActionsSuivi", resourceCulture);
            }
        }
        
        internal static string Imp_ActionTitre {
            get {
                return ResourceManager.GetString("Imp_ActionTitre", resourceCulture);
            }
        }
        
        internal static string Imp_AucunTiers {
            get {
                return ResourceManager.GetString("Imp_AucunTiers", resourceCulture);
            }
        }
        
        internal static string Imp_Banque {
            get {
                return ResourceManager.GetString("Imp_Banque", resourceCulture);
            }
        }
        
        internal static string Imp_Bulletin {
            get {
                return ResourceManager.GetString("Imp_Bulletin", resourceCulture);
            }
        }
        
        internal static string Imp_BulletinsSalaire {
            get {
                return ResourceManager.GetString("Imp_BulletinsSalaire", resourceCulture);
            }
        }
        
        internal static string Imp_ChantierEntete {
            get {
                return ResourceManager.GetString("Imp_ChantierEntete", resourceCulture);
            }
        }
        
        internal static string Imp_CommandeDu {
            get {
                return ResourceManager.GetString("Imp_CommandeDu", resourceCulture);
            }
        }
        
        internal static string Imp_Commandes {
            get {
                return ResourceManager.GetString("Imp_Commandes", resourceCulture);
            }
        }
        
        internal static string Imp_CommandesNonFacturees {
            get {
                return ResourceManager.GetString("Imp_CommandesNonFacturees", resourceCulture);
            }
        }
        
        internal static string Imp_CommandesNonValidees {
            get {
                return ResourceManager.GetString("Imp_CommandesNonValidees", resourceCulture);
            }
        }
        
        internal static string Imp_Conditions {
            get {
                return ResourceManager.GetString("Imp_Conditions", resourceCulture);
            }
        }
        
        internal static string Imp_Contact {
            get {
                return ResourceManager.GetString("Imp_Contact", resourceCulture);
            }
        }
        
        internal static string Imp_Contacts {
            get {
                return ResourceManager.GetString("Imp_Contacts", resourceCulture);
            }
        }
        
        internal static string Imp_CotisationsSalariales {
            get {
                return ResourceManager.GetString("Imp_CotisationsSalariales", resourceCulture);
            }
        }
        
        internal static string Imp_CoutEmployeur {
            get {
                return ResourceManager.GetString("Imp_CoutEmployeur", resourceCulture);
            }
        }
        
        internal static string Imp_DejaRegle {
            get {
                return ResourceManager.GetString("Imp_DejaRegle", resourceCulture);
            }
        }
        
        internal static string Imp_DepensesAnnee {
            get {
                return ResourceManager.GetString("Imp_DepensesAnnee", resourceCulture);
            }
        }
        
        internal static string Imp_Destinataire {
            get {
                return ResourceManager.GetString("Imp_Destinataire", resourceCulture);
            }
        }
        
        internal static string Imp_DocFournisseur {
            get {
                return ResourceManager.GetString("Imp_DocFournisseur", resourceCulture);
            }
        }
        
        internal static string Imp_FicheAbsence {
            get {
                return ResourceManager.GetString("Imp_FicheAbsence", resourceCulture);
            }
        }
        
        internal static string Imp_FicheCategorie {
            get {
                return ResourceManager.GetString("Imp_FicheCategorie", resourceCulture);
            }
        }
        
        internal static string Imp_FicheCorpsMetier {
            get {
                return ResourceManager.GetString("Imp_FicheCorpsMetier", resourceCulture);
            }
        }
        
        internal static string Imp_FicheDemandePrix {
            get {
                return ResourceManager.GetString("Imp_FicheDemandePrix", resourceCulture);
            }
        }
        
        internal static string Imp_FicheOrigine {
            get {
                return ResourceManager.GetString("Imp_FicheOrigine", resourceCulture);
            }
        }
        
        internal static string Imp_FicheProspect {
            get {
                return ResourceManager.GetString("Imp_FicheProspect", resourceCulture);
            }
        }
        
        internal static string Imp_FicheResponsable {
            get {
                return ResourceManager.GetString("Imp_FicheResponsable", resourceCulture);
            }
        }
        
        internal static string Imp_FicheSalarie {
            get {
                return ResourceManager.GetString("Imp_FicheSalarie", resourceCulture);
            }
        }
        
        internal static string Imp_FicheSociete {
            get {
                return ResourceManager.GetString("Imp_FicheSociete", resourceCulture);
            }
        }
        
        internal static string Imp_FicheTiers {
            get {
                return ResourceManager.GetString("Imp_FicheTiers", resourceCulture);
            }
        }
        
        internal static string Imp_FicheUnite {
            get {
                return ResourceManager.GetString("Imp_FicheUnite", resourceCulture);
            }
        }
        
        internal static string Imp_MentionsLegales {
            get {
                return ResourceManager.GetString("Imp_MentionsLegales", resourceCulture);
            }
        }
        
        internal static string Imp_NumFiscal {
            get {
                return ResourceManager.GetString("Imp_NumFiscal", resourceCulture);
            }
        }
        
        internal static string Imp_NumSs {
            get {
                return ResourceManager.GetString("Imp_NumSs", resourceCulture);
            }
        }
        
        internal static string Imp_Page {
            get {
                return ResourceManager.GetString("Imp_Page", resourceCulture);
            }
        }
        
        internal static string Imp_PaiementsSansFacture {
            get {
                return ResourceManager.GetString("Imp_PaiementsSansFacture", resourceCulture);
            }
        }
        
        internal static string Imp_Photos {
            get {
                return ResourceManager.GetString("Imp_Photos", resourceCulture);
            }
        }
        
        internal static string Imp_Qte {
            get {
                return ResourceManager.GetString("Imp_Qte", resourceCulture);
            }
        }
        
        internal static string Imp_ReclamationsTitre {
            get {
                return ResourceManager.GetString("Imp_ReclamationsTitre", resourceCulture);
            }
        }
        
        internal static string Imp_Reglements {
            get {
                return ResourceManager.GetString("Imp_Reglements", resourceCulture);
            }
        }
        
        internal static string Imp_RencontreLe {
            get {
                return ResourceManager.GetString("Imp_RencontreLe", resourceCulture);
            }
        }
        
        internal static string Imp_RetenueIrpf {
            get {
                return ResourceManager.GetString("Imp_RetenueIrpf", resourceCulture);
            }
        }
        
        internal static string Imp_Reussite {
            get {
                return ResourceManager.GetString("Imp_Reussite", resourceCulture);
            }
        }
        
        internal static string Imp_SalaireBrut {
            get {
                return ResourceManager.GetString("Imp_SalaireBrut", resourceCulture);
            }
        }
        
        internal static string Imp_SoldeConges {
            get {
                return ResourceManager.GetString("Imp_SoldeConges", resourceCulture);
            }
        }
        
        internal static string Imp_Suivi {
            get {
                return ResourceManager.GetString("Imp_Suivi", resourceCulture);
            }
        }
        
        internal static string Imp_Sur {
            get {
                return ResourceManager.GetString("Imp_Sur", resourceCulture);
            }
        }
        
        internal static string Imp_Tel {
            get {
                return ResourceManager.GetString("Imp_Tel", resourceCulture);
            }
        }
        
        internal static string Imp_TotalDu {
            get {
                return ResourceManager.GetString("Imp_TotalDu", resourceCulture);
            }
        }
        
        internal static string Imp_VirementIban {
            get {
                return ResourceManager.GetString("Imp_VirementIban", resourceCulture);
            }
        }
        
        internal static string Inc_AbsenceApresSortie {
            get {
                return ResourceManager.GetString("Inc_AbsenceApresSortie", resourceCulture);
            }
        }
        
        internal static string Inc_AbsenceChevauche {
            get {
                return ResourceManager.GetString("Inc_AbsenceChevauche", resourceCulture);
            }
        }
        
        internal static string Inc_AbsenceDates {
            get {
                return ResourceManager.GetString("Inc_AbsenceDates", resourceCulture);
            }
        }
        
        internal static string Inc_AbsenceSalarieParti {
            get {
                return ResourceManager.GetString("Inc_AbsenceSalarieParti", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireActionsEnCours {
            get {
                return ResourceManager.GetString("Inc_AffaireActionsEnCours", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireContact {
            get {
                return ResourceManager.GetString("Inc_AffaireContact", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireIntervenant {
            get {
                return ResourceManager.GetString("Inc_AffaireIntervenant", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireIntitule {
            get {
                return ResourceManager.GetString("Inc_AffaireIntitule", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireMotif {
            get {
                return ResourceManager.GetString("Inc_AffaireMotif", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireOrigine {
            get {
                return ResourceManager.GetString("Inc_AffaireOrigine", resourceCulture);
            }
        }
        
        internal static string Inc_AffaireSignature {
            get {
                return ResourceManager.GetString("Inc_AffaireSignature", resourceCulture);
            }
        }
        
        internal static string Inc_AutreSociete {
            get {
                return ResourceManager.GetString("Inc_AutreSociete", resourceCulture);
            }
        }
        
        internal static string Inc_BudgetChantier {
            get {
                return ResourceManager.GetString("Inc_BudgetChantier", resourceCulture);
            }
        }
        
        internal static string Inc_BudgetInitialDouble {
            get {
                return ResourceManager.GetString("Inc_BudgetInitialDouble", resourceCulture);
            }
        }
        
        internal static string Inc_BudgetInitialFige {
            get {
                return ResourceManager.GetString("Inc_BudgetInitialFige", resourceCulture);
            }
        }
        
        internal static string Inc_BudgetMontantInitial {
            get {
                return ResourceManager.GetString("Inc_BudgetMontantInitial", resourceCulture);
            }
        }
        
        internal static string Inc_BudgetMontantZero {
            get {
                return ResourceManager.GetString("Inc_BudgetMontantZero", resourceCulture);
            }
        }
        
        internal static string Inc_BudgetRaison {
            get {
                return ResourceManager.GetString("Inc_BudgetRaison", resourceCulture);
            }
        }
        
        internal static string Inc_BulletinSalarie {
            get {
                return ResourceManager.GetString("Inc_BulletinSalarie", resourceCulture);
            }
        }
        
        internal static string Inc_CategorieExiste {
            get {
                return ResourceManager.GetString("Inc_CategorieExiste", resourceCulture);
            }
        }
        
        internal static string Inc_CategorieNom {
            get {
                return ResourceManager.GetString("Inc_CategorieNom", resourceCulture);
            }
        }
        
        internal static string Inc_ChantierActionsEnCours {
            get {
                return ResourceManager.GetString("Inc_ChantierActionsEnCours", resourceCulture);
            }
        }
        
        internal static string Inc_ChantierClient {
            get {
                return ResourceManager.GetString("Inc_ChantierClient", resourceCulture);
            }
        }
        
        internal static string Inc_ChantierFraisFactures {
            get {
                return ResourceManager.GetString("Inc_ChantierFraisFactures", resourceCulture);
            }
        }
        
        internal static string Inc_ChantierNom {
            get {
                return ResourceManager.GetString("Inc_ChantierNom", resourceCulture);
            }
        }
        
        internal static string Inc_ChoisirTiers {
            get {
                return ResourceManager.GetString("Inc_ChoisirTiers", resourceCulture);
            }
        }
        
        internal static string Inc_CommandeChantier {
            get {
                return ResourceManager.GetString("Inc_CommandeChantier", resourceCulture);
            }
        }
        
        internal static string Inc_CommandeDesignation {
            get {
                return ResourceManager.GetString("Inc_CommandeDesignation", resourceCulture);
            }
        }
        
        internal static string Inc_CommandeFournisseur {
            get {
                return ResourceManager.GetString("Inc_CommandeFournisseur", resourceCulture);
            }
        }
        
        internal static string Inc_ContactNom {
            get {
                return ResourceManager.GetString("Inc_ContactNom", resourceCulture);
            }
        }
        
        internal static string Inc_CorpsMetierExiste {
            get {
                return ResourceManager.GetString("Inc_CorpsMetierExiste", resourceCulture);
            }
        }
        
        internal static string Inc_CorpsMetierNom {
            get {
                return ResourceManager.GetString("Inc_CorpsMetierNom", resourceCulture);
            }
        }
        
        internal static string Inc_DevisSignature {
            get {
                return ResourceManager.GetString("Inc_DevisSignature", resourceCulture);
            }
        }
        
        internal static string Inc_DocumentAffaire {
            get {
                return ResourceManager.GetString("Inc_DocumentAffaire", resourceCulture);
            }
        }
        
        internal static string Inc_EcheancierCent {
            get {
                return ResourceManager.GetString("Inc_EcheancierCent", resourceCulture);
            }
        }
        
        internal static string Inc_EmailInvalide {
            get {
                return ResourceManager.GetString("Inc_EmailInvalide", resourceCulture);
            }
        }
        
        internal static string Inc_ExpediteurInvalide {
            get {
                return ResourceManager.GetString("Inc_ExpediteurInvalide", resourceCulture);
            }
        }
        
        internal static string Inc_FactureHorsActiviteAffaire {
            get {
                return ResourceManager.GetString("Inc_FactureHorsActiviteAffaire", resourceCulture);
            }
        }
        
        internal static string Inc_HeuresChantierFerme {
            get {
                return ResourceManager.GetString("Inc_HeuresChantierFerme", resourceCulture);
            }
        }
        
        internal static string Inc_HeuresNombre {
            get {
                return ResourceManager.GetString("Inc_HeuresNombre", resourceCulture);
            }
        }
        
        internal static string Inc_HeuresSalarie {
            get {
                return ResourceManager.GetString("Inc_HeuresSalarie", resourceCulture);
            }
        }
        
        internal static string Inc_HeuresTaux {
            get {
                return ResourceManager.GetString("Inc_HeuresTaux", resourceCulture);
            }
        }
        
        internal static string Inc_InterlocuteurNom {
            get {
                return ResourceManager.GetString("Inc_InterlocuteurNom", resourceCulture);
            }
        }
        
        internal static string Inc_LigneDesignation {
            get {
                return ResourceManager.GetString("Inc_LigneDesignation", resourceCulture);
            }
        }
        
        internal static string Inc_LogoTropLourd {
            get {
                return ResourceManager.GetString("Inc_LogoTropLourd", resourceCulture);
            }
        }
        
        internal static string Inc_MainOeuvreUnique {
            get {
                return ResourceManager.GetString("Inc_MainOeuvreUnique", resourceCulture);
            }
        }
        
        internal static string Inc_Masque {
            get {
                return ResourceManager.GetString("Inc_Masque", resourceCulture);
            }
        }
        
        internal static string Inc_NoteChantierFerme {
            get {
                return ResourceManager.GetString("Inc_NoteChantierFerme", resourceCulture);
            }
        }
        
        internal static string Inc_NoteDate {
            get {
                return ResourceManager.GetString("Inc_NoteDate", resourceCulture);
            }
        }
        
        internal static string Inc_NoteResponsableParticipant {
            get {
                return ResourceManager.GetString("Inc_NoteResponsableParticipant", resourceCulture);
            }
        }
        
        internal static string Inc_OrigineExiste {
            get {
                return ResourceManager.GetString("Inc_OrigineExiste", resourceCulture);
            }
        }
        
        internal static string Inc_OrigineNom {
            get {
                return ResourceManager.GetString("Inc_OrigineNom", resourceCulture);
            }
        }
        
        internal static string Inc_OuvrageDetailDescriptif {
            get {
                return ResourceManager.GetString("Inc_OuvrageDetailDescriptif", resourceCulture);
            }
        }
        
        internal static string Inc_OuvrageMainOeuvreHeures {
            get {
                return ResourceManager.GetString("Inc_OuvrageMainOeuvreHeures", resourceCulture);
            }
        }
        
        internal static string Inc_OuvrageMainOeuvreSalarie {
            get {
                return ResourceManager.GetString("Inc_OuvrageMainOeuvreSalarie", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningChantier {
            get {
                return ResourceManager.GetString("Inc_PlanningChantier", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningChantierFerme {
            get {
                return ResourceManager.GetString("Inc_PlanningChantierFerme", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningCoupe {
            get {
                return ResourceManager.GetString("Inc_PlanningCoupe", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningDates {
            get {
                return ResourceManager.GetString("Inc_PlanningDates", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningHeures {
            get {
                return ResourceManager.GetString("Inc_PlanningHeures", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningSalarie {
            get {
                return ResourceManager.GetString("Inc_PlanningSalarie", resourceCulture);
            }
        }
        
        internal static string Inc_PlanningSalarieSorti {
            get {
                return ResourceManager.GetString("Inc_PlanningSalarieSorti", resourceCulture);
            }
        }
        
        internal static string Inc_ProspectActionsEnCours {
            get {
                return ResourceManager.GetString("Inc_ProspectActionsEnCours", resourceCulture);
            }
        }
        
        internal static string Inc_ProspectNom {
            get {
                return ResourceManager.GetString("Inc_ProspectNom", resourceCulture);
            }
        }
        
        internal static string Inc_RdvDuree {
            get {
                return ResourceManager.GetString("Inc_RdvDuree", resourceCulture);
            }
        }
        
        internal static string Inc_RdvParticipant {
            get {
                return ResourceManager.GetString("Inc_RdvParticipant", resourceCulture);
            }
        }
        
        internal static string Inc_RdvSalarieSorti {
            get {
                return ResourceManager.GetString("Inc_RdvSalarieSorti", resourceCulture);
            }
        }
        
        internal static string Inc_Releve {
            get {
                return ResourceManager.GetString("Inc_Releve", resourceCulture);
            }
        }
        
        internal static string Inc_ResponsableNom {
            get {
                return ResourceManager.GetString("Inc_ResponsableNom", resourceCulture);
            }
        }
        
        internal static string Inc_SalarieNom {
            get {
                return ResourceManager.GetString("Inc_SalarieNom", resourceCulture);
            }
        }
        
        internal static string Inc_SalariePaye {
            get {
                return ResourceManager.GetString("Inc_SalariePaye", resourceCulture);
            }
        }
        
        internal static string Inc_ScenarioNom {
            get {
                return ResourceManager.GetString("Inc_ScenarioNom", resourceCulture);
            }
        }
        
        internal static string Inc_TiersNom {
            get {
                return ResourceManager.GetString("Inc_TiersNom", resourceCulture);
            }
        }
        
        internal static string Inc_UniteExiste {
            get {
                return ResourceManager.GetString("Inc_UniteExiste", resourceCulture);
            }
        }
        
        internal static string Inc_UniteNom {
            get {
                return ResourceManager.GetString("Inc_UniteNom", resourceCulture);
            }
        }
        
        internal static string Ipt_Aide {
            get {
                return ResourceManager.GetString("Ipt_Aide", resourceCulture);
            }
        }
        
        internal static string Ipt_APayer {
            get {
                return ResourceManager.GetString("Ipt_APayer", resourceCulture);
            }
        }
        
        internal static string Ipt_FraisMenu {
            get {
                return ResourceManager.GetString("Ipt_FraisMenu", resourceCulture);
            }
        }
        
        internal static string Ipt_FraisQuestion {
            get {
                return ResourceManager.GetString("Ipt_FraisQuestion", resourceCulture);
            }
        }
        
        internal static string Ipt_Modele {
            get {
                return ResourceManager.GetString("Ipt_Modele", resourceCulture);
            }
        }
        
        internal static string Ipt_ModeleAide {
            get {
                return ResourceManager.GetString("Ipt_ModeleAide", resourceCulture);
            }
        }
        
        internal static string Ipt_MontantDeclare {
            get {
                return ResourceManager.GetString("Ipt_MontantDeclare", resourceCulture);
            }
        }
        
        internal static string Ipt_NouveauAide {
            get {
                return ResourceManager.GetString("Ipt_NouveauAide", resourceCulture);
            }
        }
        
        internal static string Ipt_Onglet {
            get {
                return ResourceManager.GetString("Ipt_Onglet", resourceCulture);
            }
        }
        
        internal static string Ipt_Organisme {
            get {
                return ResourceManager.GetString("Ipt_Organisme", resourceCulture);
            }
        }
        
        internal static string Ipt_Periode {
            get {
                return ResourceManager.GetString("Ipt_Periode", resourceCulture);
            }
        }
        
        internal static string Ipt_PeriodeAide {
            get {
                return ResourceManager.GetString("Ipt_PeriodeAide", resourceCulture);
            }
        }
        
        internal static string Ipt_Prevu {
            get {
                return ResourceManager.GetString("Ipt_Prevu", resourceCulture);
            }
        }
        
        internal static string Ipt_RapprochementAide {
            get {
                return ResourceManager.GetString("Ipt_RapprochementAide", resourceCulture);
            }
        }
        
        internal static string Ipt_Rembourse {
            get {
                return ResourceManager.GetString("Ipt_Rembourse", resourceCulture);
            }
        }
        
        internal static string Ipt_Resume {
            get {
                return ResourceManager.GetString("Ipt_Resume", resourceCulture);
            }
        }
        
        internal static string Ipt_Transformer {
            get {
                return ResourceManager.GetString("Ipt_Transformer", resourceCulture);
            }
        }
        
        internal static string Ipt_TransformerMenu {
            get {
                return ResourceManager.GetString("Ipt_TransformerMenu", resourceCulture);
            }
        }
        
        internal static string Ipt_TransformerQuestion {
            get {
                return ResourceManager.GetString("Ipt_TransformerQuestion", resourceCulture);
            }
        }
        
        internal static string Liste_DoubleClic {
            get {
                return ResourceManager.GetString("Liste_DoubleClic", resourceCulture);
            }
        }
        
        internal static string Liste_NouveauSelonOnglet {
            get {
                return ResourceManager.GetString("Liste_NouveauSelonOnglet", resourceCulture);
            }
        }
        
        internal static string Liste_VoirPlus {
            get {
                return ResourceManager.GetString("Liste_VoirPlus", resourceCulture);
            }
        }
        
        internal static string LVM_DepuisLAffaire {
            get {
                return ResourceManager.GetString("LVM_DepuisLAffaire", resourceCulture);
            }
        }
        
        internal static string LVM_Documents {
            get {
                return ResourceManager.GetString("LVM_Documents", resourceCulture);
            }
        }
        
        internal static string LVM_Fiche {
            get {
                return ResourceManager.GetString("LVM_Fiche", resourceCulture);
            }
        }
    }
}
