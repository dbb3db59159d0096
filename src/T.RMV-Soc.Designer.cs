namespace DalsaLix
{
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis relancez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    internal partial class T {
        
        internal static string RMV_PropNon {
            get {
                return ResourceManager.GetString("RMV_PropNon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oui.
        /// </summary>
        internal static string RMV_PropOui {
            get {
                return ResourceManager.GetString("RMV_PropOui", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nombre de relevés lus :.
        /// </summary>
        internal static string RMV_PropReleves {
            get {
                return ResourceManager.GetString("RMV_PropReleves", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Propositions d&apos;appariement du relevé.
        /// </summary>
        internal static string RMV_PropTitre {
            get {
                return ResourceManager.GetString("RMV_PropTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Propositions du relevé.
        /// </summary>
        internal static string RMV_PropTitreN {
            get {
                return ResourceManager.GetString("RMV_PropTitreN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Propositions avec lignes non totalement rapprochées.
        /// </summary>
        internal static string RMV_PropTitreRetour {
            get {
                return ResourceManager.GetString("RMV_PropTitreRetour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Propositions trouvées.
        /// </summary>
        internal static string RMV_PropTotal {
            get {
                return ResourceManager.GetString("RMV_PropTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapprochée.
        /// </summary>
        internal static string RMV_Rapproche {
            get {
                return ResourceManager.GetString("RMV_Rapproche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rattaché.
        /// </summary>
        internal static string RMV_RattacherACommande {
            get {
                return ResourceManager.GetString("RMV_RattacherACommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture rattachée.
        /// </summary>
        internal static string RMV_RattacherFacture {
            get {
                return ResourceManager.GetString("RMV_RattacherFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reste.
        /// </summary>
        internal static string RMV_Reste {
            get {
                return ResourceManager.GetString("RMV_Reste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rien à rapprocher pour ce compte.
        /// </summary>
        internal static string RMV_RienARapprocher {
            get {
                return ResourceManager.GetString("RMV_RienARapprocher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salaire.
        /// </summary>
        internal static string RMV_Salaire {
            get {
                return ResourceManager.GetString("RMV_Salaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salarie : la ligne du relevé est un salaire.
        /// </summary>
        internal static string RMV_SalarieDevine {
            get {
                return ResourceManager.GetString("RMV_SalarieDevine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapprochement.
        /// </summary>
        internal static string RMV_Titre {
            get {
                return ResourceManager.GetString("RMV_Titre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total des montants du solde
        ///           cible :.
        /// </summary>
        internal static string RMV_Total {
            get {
                return ResourceManager.GetString("RMV_Total", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous les clients.
        /// </summary>
        internal static string RMV_TousClients {
            get {
                return ResourceManager.GetString("RMV_TousClients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous les fournisseurs.
        /// </summary>
        internal static string RMV_TousFournisseurs {
            get {
                return ResourceManager.GetString("RMV_TousFournisseurs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toutes les déclarations d&apos;impôt.
        /// </summary>
        internal static string RMV_TousImpots {
            get {
                return ResourceManager.GetString("RMV_TousImpots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toutes les fiches de salaire.
        /// </summary>
        internal static string RMV_TousSalaries {
            get {
                return ResourceManager.GetString("RMV_TousSalaries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toutes les lignes du compte courant.
        /// </summary>
        internal static string RMV_ToutesLignesCompteCourant {
            get {
                return ResourceManager.GetString("RMV_ToutesLignesCompteCourant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention.
        /// </summary>
        internal static string RVM_Attention {
            get {
                return ResourceManager.GetString("RVM_Attention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement.
        /// </summary>
        internal static string RVM_Avertissement {
            get {
                return ResourceManager.GetString("RVM_Avertissement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IBAN imprimé sous le cadre :.
        /// </summary>
        internal static string RVM_Iban {
            get {
                return ResourceManager.GetString("RVM_Iban", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lecture du reçu.
        /// </summary>
        internal static string RVM_Lecture {
            get {
                return ResourceManager.GetString("RVM_Lecture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lecture échouée : le reçu reste imprimable..
        /// </summary>
        internal static string RVM_LectureEchouee {
            get {
                return ResourceManager.GetString("RVM_LectureEchouee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lus :.
        /// </summary>
        internal static string RVM_Lus {
            get {
                return ResourceManager.GetString("RVM_Lus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant payé par lettres :.
        /// </summary>
        internal static string RVM_MontantPaye {
            get {
                return ResourceManager.GetString("RVM_MontantPaye", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant payé :.
        /// </summary>
        internal static string RVM_MontantPayeCourt {
            get {
                return ResourceManager.GetString("RVM_MontantPayeCourt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant reçu par lettres :.
        /// </summary>
        internal static string RVM_MontantRecu {
            get {
                return ResourceManager.GetString("RVM_MontantRecu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant reçu :.
        /// </summary>
        internal static string RVM_MontantRecuCourt {
            get {
                return ResourceManager.GetString("RVM_MontantRecuCourt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à n°.
        /// </summary>
        internal static string RVM_NumeroAbrege {
            get {
                return ResourceManager.GetString("RVM_NumeroAbrege", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reçu paiement fournisseur.
        /// </summary>
        internal static string RVM_PaiementFournisseur {
            get {
                return ResourceManager.GetString("RVM_PaiementFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reçu paiement salaire.
        /// </summary>
        internal static string RVM_PaiementSalaire {
            get {
                return ResourceManager.GetString("RVM_PaiementSalaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reçu de règlement.
        /// </summary>
        internal static string RVM_RecuReglement {
            get {
                return ResourceManager.GetString("RVM_RecuReglement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reçu vierge imprimé.
        /// </summary>
        internal static string RVM_Titre {
            get {
                return ResourceManager.GetString("RVM_Titre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reçu de paiement salaire.
        /// </summary>
        internal static string RVM_TitreSalaire {
            get {
                return ResourceManager.GetString("RVM_TitreSalaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun salarié dans la liste.
        /// </summary>
        internal static string Sal_AucunDansListe {
            get {
                return ResourceManager.GetString("Sal_AucunDansListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Congés et report de congés.
        /// </summary>
        internal static string Sal_Conges {
            get {
                return ResourceManager.GetString("Sal_Conges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coût patronal chargé.
        /// </summary>
        internal static string Sal_CoutCharge {
            get {
                return ResourceManager.GetString("Sal_CoutCharge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;entrée.
        /// </summary>
        internal static string Sal_DateEntree {
            get {
                return ResourceManager.GetString("Sal_DateEntree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de sortie.
        /// </summary>
        internal static string Sal_DateSortie {
            get {
                return ResourceManager.GetString("Sal_DateSortie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DNI ou NIE.
        /// </summary>
        internal static string Sal_DniNie {
            get {
                return ResourceManager.GetString("Sal_DniNie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documents du compte courant.
        /// </summary>
        internal static string Sal_DocumentsCompte {
            get {
                return ResourceManager.GetString("Sal_DocumentsCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ses documents.
        /// </summary>
        internal static string Sal_DocumentsDuSalarie {
            get {
                return ResourceManager.GetString("Sal_DocumentsDuSalarie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Arrivée.
        /// </summary>
        internal static string Sal_Entree {
            get {
                return ResourceManager.GetString("Sal_Entree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de début, fin du dernier contrat, premier des paies récurrentes dans l&apos;année. Une pastille rouge avec un point signale une fiche incomplète..
        /// </summary>
        internal static string Sal_FicheCompleteAide {
            get {
                return ResourceManager.GetString("Sal_FicheCompleteAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche du salarié.
        /// </summary>
        internal static string Sal_FicheDuSalarie {
            get {
                return ResourceManager.GetString("Sal_FicheDuSalarie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IBAN pour le virement du salaire.
        /// </summary>
        internal static string Sal_IbanVirement {
            get {
                return ResourceManager.GetString("Sal_IbanVirement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours de vacances par an.
        /// </summary>
        internal static string Sal_JoursVacancesAn {
            get {
                return ResourceManager.GetString("Sal_JoursVacancesAn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Langue des fiches.
        /// </summary>
        internal static string Sal_LangueAide {
            get {
                return ResourceManager.GetString("Sal_LangueAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aide à la saisie dans la fiche du salarié :.
        /// </summary>
        internal static string Sal_ListeAide {
            get {
                return ResourceManager.GetString("Sal_ListeAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Présents.
        /// </summary>
        internal static string Sal_ListePresents {
            get {
                return ResourceManager.GetString("Sal_ListePresents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sortis.
        /// </summary>
        internal static string Sal_ListeSortis {
            get {
                return ResourceManager.GetString("Sal_ListeSortis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous.
        /// </summary>
        internal static string Sal_ListeTous {
            get {
                return ResourceManager.GetString("Sal_ListeTous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Marge sur le coût patronal chargé du salarié.
        /// </summary>
        internal static string Sal_Marge {
            get {
                return ResourceManager.GetString("Sal_Marge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code APE du patron.
        /// </summary>
        internal static string Sal_Naf {
            get {
                return ResourceManager.GetString("Sal_Naf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom Prénom.
        /// </summary>
        internal static string Sal_NomPrenom {
            get {
                return ResourceManager.GetString("Sal_NomPrenom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau selon l&apos;onglet (CDD, intérim, etc.).
        /// </summary>
        internal static string Sal_NouveauSelonOnglet {
            get {
                return ResourceManager.GetString("Sal_NouveauSelonOnglet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiements sur le compte courant.
        /// </summary>
        internal static string Sal_PaiementsCompte {
            get {
                return ResourceManager.GetString("Sal_PaiementsCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par heure.
        /// </summary>
        internal static string Sal_ParHeure {
            get {
                return ResourceManager.GetString("Sal_ParHeure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par jour.
        /// </summary>
        internal static string Sal_ParJour {
            get {
                return ResourceManager.GetString("Sal_ParJour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le point rouge = fiche incomplète. La couleur = le statut.
        /// </summary>
        internal static string Sal_PastillesAide {
            get {
                return ResourceManager.GetString("Sal_PastillesAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche PDF.
        /// </summary>
        internal static string Sal_PdfBouton {
            get {
                return ResourceManager.GetString("Sal_PdfBouton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche du salarié.
        /// </summary>
        internal static string Sal_PdfFiche {
            get {
                return ResourceManager.GetString("Sal_PdfFiche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Plusieurs salariés ont ce nom : action pour toutes les fiches de ce nom, puis choix du salarié..
        /// </summary>
        internal static string Sal_Pluriel {
            get {
                return ResourceManager.GetString("Sal_Pluriel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Poste (emploi) du salarié.
        /// </summary>
        internal static string Sal_Poste {
            get {
                return ResourceManager.GetString("Sal_Poste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédent (Page Up).
        /// </summary>
        internal static string Sal_Precedent {
            get {
                return ResourceManager.GetString("Sal_Precedent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Présent.
        /// </summary>
        internal static string Sal_Present {
            get {
                return ResourceManager.GetString("Sal_Present", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours par an reportables.
        /// </summary>
        internal static string Sal_ReportAnnee {
            get {
                return ResourceManager.GetString("Sal_ReportAnnee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours maximum reportables d&apos;une année sur l&apos;autre.
        /// </summary>
        internal static string Sal_ReportJours {
            get {
                return ResourceManager.GetString("Sal_ReportJours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Charges salariales ouvrières à reprendre du brut.
        /// </summary>
        internal static string Sal_ReprendreRevient {
            get {
                return ResourceManager.GetString("Sal_ReprendreRevient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reste à payer :.
        /// </summary>
        internal static string Sal_ResteAPayer {
            get {
                return ResourceManager.GetString("Sal_ResteAPayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nombre de bulletins enregistrés sur l&apos;exercice :.
        /// </summary>
        internal static string Sal_RevientBulletins {
            get {
                return ResourceManager.GetString("Sal_RevientBulletins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Extra inclus.
        /// </summary>
        internal static string Sal_RevientExtra {
            get {
                return ResourceManager.GetString("Sal_RevientExtra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans extra.
        /// </summary>
        internal static string Sal_RevientSansExtra {
            get {
                return ResourceManager.GetString("Sal_RevientSansExtra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sorti.
        /// </summary>
        internal static string Sal_Sorti {
            get {
                return ResourceManager.GetString("Sal_Sorti", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sortie.
        /// </summary>
        internal static string Sal_Sortie {
            get {
                return ResourceManager.GetString("Sal_Sortie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stocker le PDF dans le dossier du salarié.
        /// </summary>
        internal static string Sal_StockerPdf {
            get {
                return ResourceManager.GetString("Sal_StockerPdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant (Page Down).
        /// </summary>
        internal static string Sal_Suivant {
            get {
                return ResourceManager.GetString("Sal_Suivant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taux horaire.
        /// </summary>
        internal static string Sal_TauxHoraire {
            get {
                return ResourceManager.GetString("Sal_TauxHoraire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taux journalier.
        /// </summary>
        internal static string Sal_TauxJournalier {
            get {
                return ResourceManager.GetString("Sal_TauxJournalier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche du salarié.
        /// </summary>
        internal static string Sal_TitrePdf {
            get {
                return ResourceManager.GetString("Sal_TitrePdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voir tous les salariés (et PC/conso).
        /// </summary>
        internal static string Sal_VoirTous {
            get {
                return ResourceManager.GetString("Sal_VoirTous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Action.
        /// </summary>
        internal static string Scan_Action {
            get {
                return ResourceManager.GetString("Scan_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aperçu :.
        /// </summary>
        internal static string Scan_Apercu {
            get {
                return ResourceManager.GetString("Scan_Apercu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créée.
        /// </summary>
        internal static string Scan_Creee {
            get {
                return ResourceManager.GetString("Scan_Creee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Doublon.
        /// </summary>
        internal static string Scan_Doublon {
            get {
                return ResourceManager.GetString("Scan_Doublon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En attente.
        /// </summary>
        internal static string Scan_EnAttente {
            get {
                return ResourceManager.GetString("Scan_EnAttente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrement impossible :.
        /// </summary>
        internal static string Scan_EnregistrementImpossible {
            get {
                return ResourceManager.GetString("Scan_EnregistrementImpossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Envoyer.
        /// </summary>
        internal static string Scan_Envoyer {
            get {
                return ResourceManager.GetString("Scan_Envoyer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fichier :.
        /// </summary>
        internal static string Scan_Fichier {
            get {
                return ResourceManager.GetString("Scan_Fichier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Illisible.
        /// </summary>
        internal static string Scan_Illisible {
            get {
                return ResourceManager.GetString("Scan_Illisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nombre :.
        /// </summary>
        internal static string Scan_Nombre {
            get {
                return ResourceManager.GetString("Scan_Nombre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Partager.
        /// </summary>
        internal static string Scan_Partager {
            get {
                return ResourceManager.GetString("Scan_Partager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refusé.
        /// </summary>
        internal static string Scan_Refuse {
            get {
                return ResourceManager.GetString("Scan_Refuse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refusées :.
        /// </summary>
        internal static string Scan_Refusees {
            get {
                return ResourceManager.GetString("Scan_Refusees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retirer des partages.
        /// </summary>
        internal static string Scan_RetirerPartages {
            get {
                return ResourceManager.GetString("Scan_RetirerPartages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du client.
        /// </summary>
        internal static string Sens_NomClient {
            get {
                return ResourceManager.GetString("Sens_NomClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du fournisseur.
        /// </summary>
        internal static string Sens_NomFournisseur {
            get {
                return ResourceManager.GetString("Sens_NomFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clients.
        /// </summary>
        internal static string Sens_PluralClient {
            get {
                return ResourceManager.GetString("Sens_PluralClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fournisseurs.
        /// </summary>
        internal static string Sens_PluralFournisseur {
            get {
                return ResourceManager.GetString("Sens_PluralFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Client.
        /// </summary>
        internal static string Sens_TitreClient {
            get {
                return ResourceManager.GetString("Sens_TitreClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fournisseur.
        /// </summary>
        internal static string Sens_TitreFournisseur {
            get {
                return ResourceManager.GetString("Sens_TitreFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Accueil.
        /// </summary>
        internal static string Shell_Accueil {
            get {
                return ResourceManager.GetString("Shell_Accueil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Agrandir la barre d’onglets.
        /// </summary>
        internal static string Shell_AgrandirBarre {
            get {
                return ResourceManager.GetString("Shell_AgrandirBarre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recherche globale, insensible à la casse et aux accents.
        ///         Mots-clés :
        ///         type:client type:fournisseur type:commandeVente type:commandeAchat
        ///         type:article type:contact type:compte type:releveBancaire
        ///         Exemples :
        ///         type:client paris
        ///         type:compte iban.
        /// </summary>
        internal static string Shell_AideRecherche {
            get {
                return ResourceManager.GetString("Shell_AideRecherche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aperçu.
        /// </summary>
        internal static string Shell_Apercu {
            get {
                return ResourceManager.GetString("Shell_Apercu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Assistance.
        /// </summary>
        internal static string Shell_Assistance {
            get {
                return ResourceManager.GetString("Shell_Assistance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autre société.
        /// </summary>
        internal static string Shell_AutreSociete {
            get {
                return ResourceManager.GetString("Shell_AutreSociete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bientôt disponible.
        /// </summary>
        internal static string Shell_Bientot {
            get {
                return ResourceManager.GetString("Shell_Bientot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bonjour.
        /// </summary>
        internal static string Shell_Bonjour {
            get {
                return ResourceManager.GetString("Shell_Bonjour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Détacher dans une fenêtre.
        /// </summary>
        internal static string Shell_Detacher {
            get {
                return ResourceManager.GetString("Shell_Detacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tout enregistrer.
        /// </summary>
        internal static string Shell_EnregistrerTout {
            get {
                return ResourceManager.GetString("Shell_EnregistrerTout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrée.
        /// </summary>
        internal static string Shell_EntreeAccueil {
            get {
                return ResourceManager.GetString("Shell_EntreeAccueil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fermer les autres onglets.
        /// </summary>
        internal static string Shell_FermerAutres {
            get {
                return ResourceManager.GetString("Shell_FermerAutres", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fermer.
        /// </summary>
        internal static string Shell_FermerOnglet {
            get {
                return ResourceManager.GetString("Shell_FermerOnglet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des onglets.
        /// </summary>
        internal static string Shell_ListeOnglets {
            get {
                return ResourceManager.GetString("Shell_ListeOnglets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mon profil.
        /// </summary>
        internal static string Shell_MonProfil {
            get {
                return ResourceManager.GetString("Shell_MonProfil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Écran trop étroit pour afficher TelvaVel..
        /// </summary>
        internal static string Shell_PasMigree {
            get {
                return ResourceManager.GetString("Shell_PasMigree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédent.
        /// </summary>
        internal static string Shell_Precedent {
            get {
                return ResourceManager.GetString("Shell_Precedent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Préférences.
        /// </summary>
        internal static string Shell_Preferences {
            get {
                return ResourceManager.GetString("Shell_Preferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Profil.
        /// </summary>
        internal static string Shell_Profil {
            get {
                return ResourceManager.GetString("Shell_Profil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tape du texte, choisis un type si besoin, puis Entrée.
        ///  Puis tape pour affiner  :           tape seul pour des mots        clients:           un mot-clé de type   C:
        ///  A dans un menu ouvert : Entrée pour ouvrir la fiche, Maj+Entrée pour ouvrir à côté, Tab pour voir les points communs.
        ///  /    Barre de lancement : a tout moment.
        ///  F6 / Maj+F6    Circuler entre les zones  (barre d&apos;onglets, menu, barre TelvaVel...
        /// </summary>
        internal static string Shell_RecapTexte {
            get {
                return ResourceManager.GetString("Shell_RecapTexte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aide rapide pour le clavier.
        /// </summary>
        internal static string Shell_RecapTitre {
            get {
                return ResourceManager.GetString("Shell_RecapTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rechercher.
        /// </summary>
        internal static string Shell_Rechercher {
            get {
                return ResourceManager.GetString("Shell_Rechercher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réduire la barre d’onglets.
        /// </summary>
        internal static string Shell_ReduireBarre {
            get {
                return ResourceManager.GetString("Shell_ReduireBarre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglages.
        /// </summary>
        internal static string Shell_Reglages {
            get {
                return ResourceManager.GetString("Shell_Reglages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Éditeur.
        /// </summary>
        internal static string Shell_RoleEditeur {
            get {
                return ResourceManager.GetString("Shell_RoleEditeur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lecture seule.
        /// </summary>
        internal static string Shell_RoleLecture {
            get {
                return ResourceManager.GetString("Shell_RoleLecture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rubriques.
        /// </summary>
        internal static string Shell_Rubriques {
            get {
                return ResourceManager.GetString("Shell_Rubriques", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se déconnecter.
        /// </summary>
        internal static string Shell_SeDeconnecter {
            get {
                return ResourceManager.GetString("Shell_SeDeconnecter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Société.
        /// </summary>
        internal static string Shell_Societe {
            get {
                return ResourceManager.GetString("Shell_Societe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant.
        /// </summary>
        internal static string Shell_Suivant {
            get {
                return ResourceManager.GetString("Shell_Suivant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le devis est toujours modifiable : enregistrez l&apos;affaire pour signer.
        /// </summary>
        internal static string Sig_AffaireAEnregistrer {
            get {
                return ResourceManager.GetString("Sig_AffaireAEnregistrer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rattacher ou créer le chantier associé à l&apos;affaire, ou signer sans.
        /// </summary>
        internal static string Sig_Aide {
            get {
                return ResourceManager.GetString("Sig_Aide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun chantier.
        /// </summary>
        internal static string Sig_AucunChantier {
            get {
                return ResourceManager.GetString("Sig_AucunChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chantier :.
        /// </summary>
        internal static string Sig_Chantier {
            get {
                return ResourceManager.GetString("Sig_Chantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir un chantier existant.
        /// </summary>
        internal static string Sig_ChoisirChantier {
            get {
                return ResourceManager.GetString("Sig_ChoisirChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Créer un chantier au nom du devis.
        /// </summary>
        internal static string Sig_CreerChantier {
            get {
                return ResourceManager.GetString("Sig_CreerChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis déjà signé à {0:dd/MM/yyyy}.
        /// </summary>
        internal static string Sig_DejaSignee {
            get {
                return ResourceManager.GetString("Sig_DejaSignee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le devis a été modifié : enregistrez l&apos;affaire avant de signer.
        /// </summary>
        internal static string Sig_DevisAEnregistrer {
            get {
                return ResourceManager.GetString("Sig_DevisAEnregistrer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affaire du devis :.
        /// </summary>
        internal static string Sig_DevisAutreAffaire {
            get {
                return ResourceManager.GetString("Sig_DevisAutreAffaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le devis est validé : il s&apos;impose au chantier.
        /// </summary>
        internal static string Sig_DevisValide {
            get {
                return ResourceManager.GetString("Sig_DevisValide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant obligatoire.
        /// </summary>
        internal static string Sig_MontantObligatoire {
            get {
                return ResourceManager.GetString("Sig_MontantObligatoire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Signé à {0:dd/MM/yyyy} ({1:C2}).
        /// </summary>
        internal static string Sig_MontantSigne {
            get {
                return ResourceManager.GetString("Sig_MontantSigne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant signé TTC :.
        /// </summary>
        internal static string Sig_RattacherChantier {
            get {
                return ResourceManager.GetString("Sig_RattacherChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun devis rattaché à ce chantier.
        /// </summary>
        internal static string Sig_SansDevis {
            get {
                return ResourceManager.GetString("Sig_SansDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rattacher le chantier et signer.
        /// </summary>
        internal static string Sig_Signer {
            get {
                return ResourceManager.GetString("Sig_Signer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter.
        /// </summary>
        internal static string Sim_Ajouter {
            get {
                return ResourceManager.GetString("Sim_Ajouter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Arrivée.
        /// </summary>
        internal static string Sim_Arrivee {
            get {
                return ResourceManager.GetString("Sim_Arrivee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Au.
        /// </summary>
        internal static string Sim_Au {
            get {
                return ResourceManager.GetString("Sim_Au", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autre date de début, en points d&apos;effectif.
        /// </summary>
        internal static string Sim_AutreDebutPoints {
            get {
                return ResourceManager.GetString("Sim_AutreDebutPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Brut.
        /// </summary>
        internal static string Sim_Brut {
            get {
                return ResourceManager.GetString("Sim_Brut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Décaler de ... points.
        /// </summary>
        internal static string Sim_DecalerPoints {
            get {
                return ResourceManager.GetString("Sim_DecalerPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Départ.
        /// </summary>
        internal static string Sim_Depart {
            get {
                return ResourceManager.GetString("Sim_Depart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Double-cliquez une prévision pour la modifier.
        /// </summary>
        internal static string Sim_DoubleClic {
            get {
                return ResourceManager.GetString("Sim_DoubleClic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Du.
        /// </summary>
        internal static string Sim_Du {
            get {
                return ResourceManager.GetString("Sim_Du", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à État.
        /// </summary>
        internal static string Sim_Etat {
            get {
                return ResourceManager.GetString("Sim_Etat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche du groupe.
        /// </summary>
        internal static string Sim_FicheGroupe {
            get {
                return ResourceManager.GetString("Sim_FicheGroupe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fréquence.
        /// </summary>
        internal static string Sim_Frequence {
            get {
                return ResourceManager.GetString("Sim_Frequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Général.
        /// </summary>
        internal static string Sim_General {
            get {
                return ResourceManager.GetString("Sim_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hypothèses de calcul (taux du calculateur intégral).
        /// </summary>
        internal static string Sim_Hypotheses {
            get {
                return ResourceManager.GetString("Sim_Hypotheses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jour du mois.
        /// </summary>
        internal static string Sim_JourDuMois {
            get {
                return ResourceManager.GetString("Sim_JourDuMois", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours de décalage.
        /// </summary>
        internal static string Sim_JoursDecalage {
            get {
                return ResourceManager.GetString("Sim_JoursDecalage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Libellé.
        /// </summary>
        internal static string Sim_Libelle {
            get {
                return ResourceManager.GetString("Sim_Libelle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant.
        /// </summary>
        internal static string Sim_Montant {
            get {
                return ResourceManager.GetString("Sim_Montant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau.
        /// </summary>
        internal static string Sim_Nouveau {
            get {
                return ResourceManager.GetString("Sim_Nouveau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau départ, en points d&apos;effectif.
        /// </summary>
        internal static string Sim_NouveauDebut {
            get {
                return ResourceManager.GetString("Sim_NouveauDebut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pièce.
        /// </summary>
        internal static string Sim_Piece {
            get {
                return ResourceManager.GetString("Sim_Piece", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisissez une pièce.
        /// </summary>
        internal static string Sim_PieceAChoisir {
            get {
                return ResourceManager.GetString("Sim_PieceAChoisir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Résumé.
        /// </summary>
        internal static string Sim_Resume {
            get {
                return ResourceManager.GetString("Sim_Resume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de début de la suite.
        /// </summary>
        internal static string Sim_ResumeDebut {
            get {
                return ResourceManager.GetString("Sim_ResumeDebut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à De l&apos;embauche au.
        /// </summary>
        internal static string Sim_ResumeEmbauche {
            get {
                return ResourceManager.GetString("Sim_ResumeEmbauche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à De la paie au.
        /// </summary>
        internal static string Sim_ResumeJours {
            get {
                return ResourceManager.GetString("Sim_ResumeJours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à le.
        /// </summary>
        internal static string Sim_ResumeLe {
            get {
                return ResourceManager.GetString("Sim_ResumeLe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à récurrente.
        /// </summary>
        internal static string Sim_ResumeRecurrente {
            get {
                return ResourceManager.GetString("Sim_ResumeRecurrente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retirer.
        /// </summary>
        internal static string Sim_Retirer {
            get {
                return ResourceManager.GetString("Sim_Retirer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans effet sur les montants calculés.
        /// </summary>
        internal static string Sim_SansEffet {
            get {
                return ResourceManager.GetString("Sim_SansEffet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Scénario.
        /// </summary>
        internal static string Sim_Scenario {
            get {
                return ResourceManager.GetString("Sim_Scenario", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Scénarios &amp; Prévisions nets.
        /// </summary>
        internal static string Sim_Scenarios {
            get {
                return ResourceManager.GetString("Sim_Scenarios", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autre date de début.
        /// </summary>
        internal static string Sim_TAutreDebut {
            get {
                return ResourceManager.GetString("Sim_TAutreDebut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taux IRPF (%).
        /// </summary>
        internal static string Sim_TauxIrpf {
            get {
                return ResourceManager.GetString("Sim_TauxIrpf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taux patronal (%).
        /// </summary>
        internal static string Sim_TauxPatronal {
            get {
                return ResourceManager.GetString("Sim_TauxPatronal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taux salarial (%).
        /// </summary>
        internal static string Sim_TauxSalarial {
            get {
                return ResourceManager.GetString("Sim_TauxSalarial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Décaler de ...
        /// </summary>
        internal static string Sim_TDecaler {
            get {
                return ResourceManager.GetString("Sim_TDecaler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis gagné.
        /// </summary>
        internal static string Sim_TDevisGagne {
            get {
                return ResourceManager.GetString("Sim_TDevisGagne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis perdu.
        /// </summary>
        internal static string Sim_TDevisPerdu {
            get {
                return ResourceManager.GetString("Sim_TDevisPerdu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Embauche.
        /// </summary>
        internal static string Sim_TEmbauche {
            get {
                return ResourceManager.GetString("Sim_TEmbauche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ponctuelle.
        /// </summary>
        internal static string Sim_TPonctuelle {
            get {
                return ResourceManager.GetString("Sim_TPonctuelle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Récurrente.
        /// </summary>
        internal static string Sim_TRecurrente {
            get {
                return ResourceManager.GetString("Sim_TRecurrente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aperçu.
        /// </summary>
        internal static string Soc_Apercu {
            get {
                return ResourceManager.GetString("Soc_Apercu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aperçu.
        /// </summary>
        internal static string Soc_ApercuGestor {
            get {
                return ResourceManager.GetString("Soc_ApercuGestor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte courant associé.
        /// </summary>
        internal static string Soc_AssocieCC {
            get {
                return ResourceManager.GetString("Soc_AssocieCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Permet à TelvaVel de détecter ce compte sur un relevé.
        /// </summary>
        internal static string Soc_AssocieCCAide {
            get {
                return ResourceManager.GetString("Soc_AssocieCCAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non défini.
        /// </summary>
        internal static string Soc_AucunEmail {
            get {
                return ResourceManager.GetString("Soc_AucunEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autres noms de la société.
        /// </summary>
        internal static string Soc_AutresNoms {
            get {
                return ResourceManager.GetString("Soc_AutresNoms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Noms de transformation, lignes séparées par |, points-virgules ou tabulations.
        /// </summary>
        internal static string Soc_AutresNomsAide {
            get {
                return ResourceManager.GetString("Soc_AutresNomsAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à un exemple de noms de transformation.
        /// </summary>
        internal static string Soc_AutresNomsExemple {
            get {
                return ResourceManager.GetString("Soc_AutresNomsExemple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mentions banque.
        /// </summary>
        internal static string Soc_BanqueMentions {
            get {
                return ResourceManager.GetString("Soc_BanqueMentions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir un logo.
        /// </summary>
        internal static string Soc_ChoisirLogo {
            get {
                return ResourceManager.GetString("Soc_ChoisirLogo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clé DeepL.
        /// </summary>
        internal static string Soc_CleDeepL {
            get {
                return ResourceManager.GetString("Soc_CleDeepL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affichées sous le tableau des lignes du devis.
        /// </summary>
        internal static string Soc_ConditionsAide {
            get {
                return ResourceManager.GetString("Soc_ConditionsAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Conditions du devis.
        /// </summary>
        internal static string Soc_ConditionsDevis {
            get {
                return ResourceManager.GetString("Soc_ConditionsDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coordonnées.
        /// </summary>
        internal static string Soc_Coordonnees {
            get {
                return ResourceManager.GetString("Soc_Coordonnees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ces emails passent dans le CRM de TelvaVel (accès MOT DE PASSE).
        /// </summary>
        internal static string Soc_CrmAide {
            get {
                return ResourceManager.GetString("Soc_CrmAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DeepL.
        /// </summary>
        internal static string Soc_DeepL {
            get {
                return ResourceManager.GetString("Soc_DeepL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échéancier des acomptes du devis.
        /// </summary>
        internal static string Soc_Echeancier {
            get {
                return ResourceManager.GetString("Soc_Echeancier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Proposé par défaut sur les devis : 1er acompte après la signature, solde à réception.
        /// </summary>
        internal static string Soc_EcheancierAide {
            get {
                return ResourceManager.GetString("Soc_EcheancierAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Emails du CRM.
        /// </summary>
        internal static string Soc_EmailsCrm {
            get {
                return ResourceManager.GetString("Soc_EmailsCrm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Email de test.
        /// </summary>
        internal static string Soc_EmailTest {
            get {
                return ResourceManager.GetString("Soc_EmailTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Destination du test, envoi SMTP direct.
        /// </summary>
        internal static string Soc_EmailTestAide {
            get {
                return ResourceManager.GetString("Soc_EmailTestAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Un email de test est parti : vérifier la boîte de réception et les indésirables..
        /// </summary>
        internal static string Soc_EmailUnSeul {
            get {
                return ResourceManager.GetString("Soc_EmailUnSeul", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrez d&apos;abord pour que le test utilise le serveur.
        /// </summary>
        internal static string Soc_EnregistrezAvantTest {
            get {
                return ResourceManager.GetString("Soc_EnregistrezAvantTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En-tête.
        /// </summary>
        internal static string Soc_EnTete {
            get {
                return ResourceManager.GetString("Soc_EnTete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Expéditeur des emails.
        /// </summary>
        internal static string Soc_Expediteur {
            get {
                return ResourceManager.GetString("Soc_Expediteur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facturation : structure des numéros de devis et de facture.
        /// </summary>
        internal static string Soc_Facturation {
            get {
                return ResourceManager.GetString("Soc_Facturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Groupe (tronc commun).
        /// </summary>
        internal static string Soc_Groupe {
            get {
                return ResourceManager.GetString("Soc_Groupe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IBAN.
        /// </summary>
        internal static string Soc_Iban {
            get {
                return ResourceManager.GetString("Soc_Iban", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IBAN de ce compte.
        /// </summary>
        internal static string Soc_IbanAssocieCC {
            get {
                return ResourceManager.GetString("Soc_IbanAssocieCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant Hetzner.
        /// </summary>
        internal static string Soc_Identifiant {
            get {
                return ResourceManager.GetString("Soc_Identifiant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identité de la société.
        /// </summary>
        internal static string Soc_Identite {
            get {
                return ResourceManager.GetString("Soc_Identite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relance .. jours après l&apos;envoi si non accepté.
        /// </summary>
        internal static string Soc_JoursAvant {
            get {
                return ResourceManager.GetString("Soc_JoursAvant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Logo.
        /// </summary>
        internal static string Soc_Logo {
            get {
                return ResourceManager.GetString("Soc_Logo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affiché sur les devis, PNG ou JPG.
        /// </summary>
        internal static string Soc_LogoAide {
            get {
                return ResourceManager.GetString("Soc_LogoAide", resourceCulture);
            }
        }
    }
}
