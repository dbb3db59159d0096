namespace DalsaLix {
    using System;
    
    
    internal partial class T {
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À réclamer.
        /// </summary>
        internal static string Code_FactureAReclamer {
            get {
                return ResourceManager.GetString("Code_FactureAReclamer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Partielle.
        /// </summary>
        internal static string Code_FacturePartielle {
            get {
                return ResourceManager.GetString("Code_FacturePartielle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clientèle.
        /// </summary>
        internal static string Code_FacturesClients {
            get {
                return ResourceManager.GetString("Code_FacturesClients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Factures et commandes.
        /// </summary>
        internal static string Code_FacturesEtCommandes {
            get {
                return ResourceManager.GetString("Code_FacturesEtCommandes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impôts et taxes.
        /// </summary>
        internal static string Code_ImpotsEtTaxes {
            get {
                return ResourceManager.GetString("Code_ImpotsEtTaxes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non rapprochées.
        /// </summary>
        internal static string Code_NonRapprochees {
            get {
                return ResourceManager.GetString("Code_NonRapprochees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par carte.
        /// </summary>
        internal static string Code_PaiementCarte {
            get {
                return ResourceManager.GetString("Code_PaiementCarte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans facture.
        /// </summary>
        internal static string Code_PaiementSansFacture {
            get {
                return ResourceManager.GetString("Code_PaiementSansFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Partiellement rapprochées.
        /// </summary>
        internal static string Code_PartiellementRapproche {
            get {
                return ResourceManager.GetString("Code_PartiellementRapproche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnel.
        /// </summary>
        internal static string Code_PayePerso {
            get {
                return ResourceManager.GetString("Code_PayePerso", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par prélèvement.
        /// </summary>
        internal static string Code_Prelevement {
            get {
                return ResourceManager.GetString("Code_Prelevement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapproché.
        /// </summary>
        internal static string Code_Rapproche {
            get {
                return ResourceManager.GetString("Code_Rapproche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapprochée.
        /// </summary>
        internal static string Code_Rapprochee {
            get {
                return ResourceManager.GetString("Code_Rapprochee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapprochée en partie.
        /// </summary>
        internal static string Code_RapprocheeEnPartie {
            get {
                return ResourceManager.GetString("Code_RapprocheeEnPartie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapprochés.
        /// </summary>
        internal static string Code_Rapproches {
            get {
                return ResourceManager.GetString("Code_Rapproches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Règlements reçus.
        /// </summary>
        internal static string Code_Recue {
            get {
                return ResourceManager.GetString("Code_Recue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refusée.
        /// </summary>
        internal static string Code_Refuse {
            get {
                return ResourceManager.GetString("Code_Refuse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans catégorie.
        /// </summary>
        internal static string Code_SansCategorie {
            get {
                return ResourceManager.GetString("Code_SansCategorie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hors facture.
        /// </summary>
        internal static string Code_SansFacture {
            get {
                return ResourceManager.GetString("Code_SansFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans règlement.
        /// </summary>
        internal static string Code_SansReglement {
            get {
                return ResourceManager.GetString("Code_SansReglement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous.
        /// </summary>
        internal static string Code_Tous {
            get {
                return ResourceManager.GetString("Code_Tous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toutes.
        /// </summary>
        internal static string Code_Toutes {
            get {
                return ResourceManager.GetString("Code_Toutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validée.
        /// </summary>
        internal static string Code_Validee {
            get {
                return ResourceManager.GetString("Code_Validee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par virement.
        /// </summary>
        internal static string Code_Virement {
            get {
                return ResourceManager.GetString("Code_Virement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chantier.
        /// </summary>
        internal static string Col_DateChantier {
            get {
                return ResourceManager.GetString("Col_DateChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis.
        /// </summary>
        internal static string Col_DateDevis {
            get {
                return ResourceManager.GetString("Col_DateDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Abandonner.
        /// </summary>
        internal static string Commun_Abandonner {
            get {
                return ResourceManager.GetString("Commun_Abandonner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actions de suivi.
        /// </summary>
        internal static string Commun_ActionsDeSuiviCompte {
            get {
                return ResourceManager.GetString("Commun_ActionsDeSuiviCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse.
        /// </summary>
        internal static string Commun_Adresse {
            get {
                return ResourceManager.GetString("Commun_Adresse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Année.
        /// </summary>
        internal static string Commun_Annee {
            get {
                return ResourceManager.GetString("Commun_Annee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string Commun_Annuler {
            get {
                return ResourceManager.GetString("Commun_Annuler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun.
        /// </summary>
        internal static string Commun_Aucun {
            get {
                return ResourceManager.GetString("Commun_Aucun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Catégorie.
        /// </summary>
        internal static string Commun_Categorie {
            get {
                return ResourceManager.GetString("Commun_Categorie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chantier.
        /// </summary>
        internal static string Commun_Chantier {
            get {
                return ResourceManager.GetString("Commun_Chantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Client.
        /// </summary>
        internal static string Commun_Client {
            get {
                return ResourceManager.GetString("Commun_Client", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code postal.
        /// </summary>
        internal static string Commun_CodePostal {
            get {
                return ResourceManager.GetString("Commun_CodePostal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commande.
        /// </summary>
        internal static string Commun_Commande {
            get {
                return ResourceManager.GetString("Commun_Commande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commandes.
        /// </summary>
        internal static string Commun_CommandesCompte {
            get {
                return ResourceManager.GetString("Commun_CommandesCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte.
        /// </summary>
        internal static string Commun_Compte {
            get {
                return ResourceManager.GetString("Commun_Compte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coordonnées.
        /// </summary>
        internal static string Commun_Coordonnees {
            get {
                return ResourceManager.GetString("Commun_Coordonnees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date.
        /// </summary>
        internal static string Commun_Date {
            get {
                return ResourceManager.GetString("Commun_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dépenses par année.
        /// </summary>
        internal static string Commun_DepensesParAnnee {
            get {
                return ResourceManager.GetString("Commun_DepensesParAnnee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Désignation.
        /// </summary>
        internal static string Commun_Designation {
            get {
                return ResourceManager.GetString("Commun_Designation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis.
        /// </summary>
        internal static string Commun_Devis {
            get {
                return ResourceManager.GetString("Commun_Devis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis.
        /// </summary>
        internal static string Commun_DevisCompte {
            get {
                return ResourceManager.GetString("Commun_DevisCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documents liés.
        /// </summary>
        internal static string Commun_DocumentsLies {
            get {
                return ResourceManager.GetString("Commun_DocumentsLies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Email.
        /// </summary>
        internal static string Commun_Email {
            get {
                return ResourceManager.GetString("Commun_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Engagé HT.
        /// </summary>
        internal static string Commun_EngageHT {
            get {
                return ResourceManager.GetString("Commun_EngageHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Engagé TTC.
        /// </summary>
        internal static string Commun_EngageTTC {
            get {
                return ResourceManager.GetString("Commun_EngageTTC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrer.
        /// </summary>
        internal static string Commun_Enregistrer {
            get {
                return ResourceManager.GetString("Commun_Enregistrer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrer la fiche (Ctrl+S).
        /// </summary>
        internal static string Commun_EnregistrerRaccourci {
            get {
                return ResourceManager.GetString("Commun_EnregistrerRaccourci", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à État.
        /// </summary>
        internal static string Commun_Etat {
            get {
                return ResourceManager.GetString("Commun_Etat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture de commande.
        /// </summary>
        internal static string Commun_FactureCommande {
            get {
                return ResourceManager.GetString("Commun_FactureCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture HT.
        /// </summary>
        internal static string Commun_FactureHT {
            get {
                return ResourceManager.GetString("Commun_FactureHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Factures.
        /// </summary>
        internal static string Commun_Factures {
            get {
                return ResourceManager.GetString("Commun_Factures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Factures.
        /// </summary>
        internal static string Commun_FacturesCompte {
            get {
                return ResourceManager.GetString("Commun_FacturesCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture TTC.
        /// </summary>
        internal static string Commun_FactureTTC {
            get {
                return ResourceManager.GetString("Commun_FactureTTC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fermer.
        /// </summary>
        internal static string Commun_Fermer {
            get {
                return ResourceManager.GetString("Commun_Fermer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fermer la fiche (Ctrl+W).
        /// </summary>
        internal static string Commun_FermerFiche {
            get {
                return ResourceManager.GetString("Commun_FermerFiche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche.
        /// </summary>
        internal static string Commun_Fiche {
            get {
                return ResourceManager.GetString("Commun_Fiche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir la fiche complète.
        /// </summary>
        internal static string Commun_FicheComplete {
            get {
                return ResourceManager.GetString("Commun_FicheComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédent (Ctrl+F4).
        /// </summary>
        internal static string Commun_FichePrecedente {
            get {
                return ResourceManager.GetString("Commun_FichePrecedente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédente dans la liste (Ctrl+holdPgUp).
        /// </summary>
        internal static string Commun_FichePrecedenteListe {
            get {
                return ResourceManager.GetString("Commun_FichePrecedenteListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant (Ctrl+F5).
        /// </summary>
        internal static string Commun_FicheSuivante {
            get {
                return ResourceManager.GetString("Commun_FicheSuivante", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivante dans la liste (Ctrl+holdPgDown).
        /// </summary>
        internal static string Commun_FicheSuivanteListe {
            get {
                return ResourceManager.GetString("Commun_FicheSuivanteListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fournisseur.
        /// </summary>
        internal static string Commun_Fournisseur {
            get {
                return ResourceManager.GetString("Commun_Fournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à HT.
        /// </summary>
        internal static string Commun_HT {
            get {
                return ResourceManager.GetString("Commun_HT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IBAN.
        /// </summary>
        internal static string Commun_Iban {
            get {
                return ResourceManager.GetString("Commun_Iban", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer.
        /// </summary>
        internal static string Commun_Imprimer {
            get {
                return ResourceManager.GetString("Commun_Imprimer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer la fiche (Ctrl+P).
        /// </summary>
        internal static string Commun_ImprimerFiche {
            get {
                return ResourceManager.GetString("Commun_ImprimerFiche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer la fiche.
        /// </summary>
        internal static string Commun_ImprimerFicheRaccourci {
            get {
                return ResourceManager.GetString("Commun_ImprimerFicheRaccourci", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer la liste (Ctrl+Shift+P).
        /// </summary>
        internal static string Commun_ImprimerListe {
            get {
                return ResourceManager.GetString("Commun_ImprimerListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer la liste.
        /// </summary>
        internal static string Commun_ImprimerListeRaccourci {
            get {
                return ResourceManager.GetString("Commun_ImprimerListeRaccourci", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Langue.
        /// </summary>
        internal static string Commun_Langue {
            get {
                return ResourceManager.GetString("Commun_Langue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste.
        /// </summary>
        internal static string Commun_Liste {
            get {
                return ResourceManager.GetString("Commun_Liste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mode.
        /// </summary>
        internal static string Commun_Mode {
            get {
                return ResourceManager.GetString("Commun_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant.
        /// </summary>
        internal static string Commun_Montant {
            get {
                return ResourceManager.GetString("Commun_Montant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant HT.
        /// </summary>
        internal static string Commun_MontantHT {
            get {
                return ResourceManager.GetString("Commun_MontantHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à NOM.
        /// </summary>
        internal static string Commun_Nom {
            get {
                return ResourceManager.GetString("Commun_Nom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TELVAVEL.
        /// </summary>
        internal static string Commun_NomApp {
            get {
                return ResourceManager.GetString("Commun_NomApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non.
        /// </summary>
        internal static string Commun_Non {
            get {
                return ResourceManager.GetString("Commun_Non", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notes.
        /// </summary>
        internal static string Commun_Notes {
            get {
                return ResourceManager.GetString("Commun_Notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau.
        /// </summary>
        internal static string Commun_Nouveau {
            get {
                return ResourceManager.GetString("Commun_Nouveau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau règlement.
        /// </summary>
        internal static string Commun_NouveauReglement {
            get {
                return ResourceManager.GetString("Commun_NouveauReglement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Numéro.
        /// </summary>
        internal static string Commun_Numero {
            get {
                return ResourceManager.GetString("Commun_Numero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à N°.
        /// </summary>
        internal static string Commun_NumeroAbrege {
            get {
                return ResourceManager.GetString("Commun_NumeroAbrege", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Objet.
        /// </summary>
        internal static string Commun_Objet {
            get {
                return ResourceManager.GetString("Commun_Objet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à OK.
        /// </summary>
        internal static string Commun_OK {
            get {
                return ResourceManager.GetString("Commun_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oui.
        /// </summary>
        internal static string Commun_Oui {
            get {
                return ResourceManager.GetString("Commun_Oui", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir.
        /// </summary>
        internal static string Commun_Ouvrir {
            get {
                return ResourceManager.GetString("Commun_Ouvrir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir le détail (Entrée).
        /// </summary>
        internal static string Commun_OuvrirDetail {
            get {
                return ResourceManager.GetString("Commun_OuvrirDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiement.
        /// </summary>
        internal static string Commun_Paiement {
            get {
                return ResourceManager.GetString("Commun_Paiement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pays.
        /// </summary>
        internal static string Commun_Pays {
            get {
                return ResourceManager.GetString("Commun_Pays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédent.
        /// </summary>
        internal static string Commun_Precedent {
            get {
                return ResourceManager.GetString("Commun_Precedent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rattachement.
        /// </summary>
        internal static string Commun_Rattachement {
            get {
                return ResourceManager.GetString("Commun_Rattachement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rechercher.
        /// </summary>
        internal static string Commun_Rechercher {
            get {
                return ResourceManager.GetString("Commun_Rechercher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rechercher...(Espace).
        /// </summary>
        internal static string Commun_RechercherPoints {
            get {
                return ResourceManager.GetString("Commun_RechercherPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réf.
        /// </summary>
        internal static string Commun_Reference {
            get {
                return ResourceManager.GetString("Commun_Reference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Règlements.
        /// </summary>
        internal static string Commun_ReglementsCompte {
            get {
                return ResourceManager.GetString("Commun_ReglementsCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remplacer.
        /// </summary>
        internal static string Commun_Remplacer {
            get {
                return ResourceManager.GetString("Commun_Remplacer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Responsables.
        /// </summary>
        internal static string Commun_Responsables {
            get {
                return ResourceManager.GetString("Commun_Responsables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Responsables repris.
        /// </summary>
        internal static string Commun_ResponsablesRepris {
            get {
                return ResourceManager.GetString("Commun_ResponsablesRepris", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reste dû.
        /// </summary>
        internal static string Commun_ResteDu {
            get {
                return ResourceManager.GetString("Commun_ResteDu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retirer.
        /// </summary>
        internal static string Commun_Retirer {
            get {
                return ResourceManager.GetString("Commun_Retirer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Société.
        /// </summary>
        internal static string Commun_Societe {
            get {
                return ResourceManager.GetString("Commun_Societe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SARL TELVAVEL.
        /// </summary>
        internal static string Commun_SocieteNom {
            get {
                return ResourceManager.GetString("Commun_SocieteNom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Statut.
        /// </summary>
        internal static string Commun_Statut {
            get {
                return ResourceManager.GetString("Commun_Statut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant.
        /// </summary>
        internal static string Commun_Suivant {
            get {
                return ResourceManager.GetString("Commun_Suivant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        internal static string Commun_Supprimer {
            get {
                return ResourceManager.GetString("Commun_Supprimer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer...(Alt+Inser).
        /// </summary>
        internal static string Commun_SupprimerPoints {
            get {
                return ResourceManager.GetString("Commun_SupprimerPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Téléphone.
        /// </summary>
        internal static string Commun_Telephone {
            get {
                return ResourceManager.GetString("Commun_Telephone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tiers.
        /// </summary>
        internal static string Commun_Tiers {
            get {
                return ResourceManager.GetString("Commun_Tiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total HT.
        /// </summary>
        internal static string Commun_TotalHT {
            get {
                return ResourceManager.GetString("Commun_TotalHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total TTC.
        /// </summary>
        internal static string Commun_TotalTTC {
            get {
                return ResourceManager.GetString("Commun_TotalTTC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVA.
        /// </summary>
        internal static string Commun_TVA {
            get {
                return ResourceManager.GetString("Commun_TVA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        internal static string Commun_Type {
            get {
                return ResourceManager.GetString("Commun_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ville.
        /// </summary>
        internal static string Commun_Ville {
            get {
                return ResourceManager.GetString("Commun_Ville", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voir dans le Finder.
        /// </summary>
        internal static string Commun_VoirFinder {
            get {
                return ResourceManager.GetString("Commun_VoirFinder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voir dans l&apos;Explorateur.
        /// </summary>
        internal static string Commun_VoirFinderWindows {
            get {
                return ResourceManager.GetString("Commun_VoirFinderWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Année précédente.
        /// </summary>
        internal static string Con_AnneePrecedente {
            get {
                return ResourceManager.GetString("Con_AnneePrecedente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Année suivante.
        /// </summary>
        internal static string Con_AnneeSuivante {
            get {
                return ResourceManager.GetString("Con_AnneeSuivante", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À venir.
        /// </summary>
        internal static string Con_AVenir {
            get {
                return ResourceManager.GetString("Con_AVenir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compensations.
        /// </summary>
        internal static string Con_Compensations {
            get {
                return ResourceManager.GetString("Con_Compensations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Double-clic : ouvrir / modifier.
        /// </summary>
        internal static string Con_DoubleClic {
            get {
                return ResourceManager.GetString("Con_DoubleClic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Droit.
        /// </summary>
        internal static string Con_Droit {
            get {
                return ResourceManager.GetString("Con_Droit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Droit au.
        /// </summary>
        internal static string Con_DroitAu {
            get {
                return ResourceManager.GetString("Con_DroitAu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Édité le.
        /// </summary>
        internal static string Con_EditeLe {
            get {
                return ResourceManager.GetString("Con_EditeLe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Finiquito.
        /// </summary>
        internal static string Con_Finiquito {
            get {
                return ResourceManager.GetString("Con_Finiquito", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pdf.
        /// </summary>
        internal static string Con_Pdf {
            get {
                return ResourceManager.GetString("Con_Pdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Permisos y bajas.
        /// </summary>
        internal static string Con_PermisosBajas {
            get {
                return ResourceManager.GetString("Con_PermisosBajas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pris.
        /// </summary>
        internal static string Con_Pris {
            get {
                return ResourceManager.GetString("Con_Pris", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Report.
        /// </summary>
        internal static string Con_Report {
            get {
                return ResourceManager.GetString("Con_Report", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Section par section.
        /// </summary>
        internal static string Con_Section {
            get {
                return ResourceManager.GetString("Con_Section", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Solde.
        /// </summary>
        internal static string Con_Solde {
            get {
                return ResourceManager.GetString("Con_Solde", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Demandes de congés.
        /// </summary>
        internal static string Con_TitrePdf {
            get {
                return ResourceManager.GetString("Con_TitrePdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changer.
        /// </summary>
        internal static string Connexion_ChangerCompte {
            get {
                return ResourceManager.GetString("Connexion_ChangerCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir une société.
        /// </summary>
        internal static string Connexion_ChoisirSociete {
            get {
                return ResourceManager.GetString("Connexion_ChoisirSociete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte mémorisé sur cet ordinateur.
        /// </summary>
        internal static string Connexion_CompteMemoriseAide {
            get {
                return ResourceManager.GetString("Connexion_CompteMemoriseAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant.
        /// </summary>
        internal static string Connexion_Identifiant {
            get {
                return ResourceManager.GetString("Connexion_Identifiant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Langue.
        /// </summary>
        internal static string Connexion_Langue {
            get {
                return ResourceManager.GetString("Connexion_Langue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        internal static string Connexion_MotDePasse {
            get {
                return ResourceManager.GetString("Connexion_MotDePasse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oublier ce compte.
        /// </summary>
        internal static string Connexion_OublierCompte {
            get {
                return ResourceManager.GetString("Connexion_OublierCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réessayer.
        /// </summary>
        internal static string Connexion_Reessayer {
            get {
                return ResourceManager.GetString("Connexion_Reessayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se connecter.
        /// </summary>
        internal static string Connexion_SeConnecter {
            get {
                return ResourceManager.GetString("Connexion_SeConnecter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Serveur.
        /// </summary>
        internal static string Connexion_Serveur {
            get {
                return ResourceManager.GetString("Connexion_Serveur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se souvenir de ce compte.
        /// </summary>
        internal static string Connexion_SeSouvenir {
            get {
                return ResourceManager.GetString("Connexion_SeSouvenir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se souvenir de ce compte (côté serveur).
        /// </summary>
        internal static string Connexion_SeSouvenirWindows {
            get {
                return ResourceManager.GetString("Connexion_SeSouvenirWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion à la base.
        /// </summary>
        internal static string Connexion_Titre {
            get {
                return ResourceManager.GetString("Connexion_Titre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affaires liées.
        /// </summary>
        internal static string Contact_AffairesCompte {
            get {
                return ResourceManager.GetString("Contact_AffairesCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un interlocuteur.
        /// </summary>
        internal static string Contact_AjouterInterlocuteur {
            get {
                return ResourceManager.GetString("Contact_AjouterInterlocuteur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun dans la liste.
        /// </summary>
        internal static string Contact_AucunDansListe {
            get {
                return ResourceManager.GetString("Contact_AucunDansListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Client.
        /// </summary>
        internal static string Contact_Client {
            get {
                return ResourceManager.GetString("Contact_Client", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documents.
        /// </summary>
        internal static string Contact_DocumentsCompte {
            get {
                return ResourceManager.GetString("Contact_DocumentsCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fonction.
        /// </summary>
        internal static string Contact_Fonction {
            get {
                return ResourceManager.GetString("Contact_Fonction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affaires liées au compte.
        /// </summary>
        internal static string Contact_GroupeAffaires {
            get {
                return ResourceManager.GetString("Contact_GroupeAffaires", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche.
        /// </summary>
        internal static string Contact_GroupeFiche {
            get {
                return ResourceManager.GetString("Contact_GroupeFiche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnes rattachées au compte (Client, Prospect, Fournisseur).
        /// </summary>
        internal static string Contact_InterlocuteursAide {
            get {
                return ResourceManager.GetString("Contact_InterlocuteursAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Interlocuteurs.
        /// </summary>
        internal static string Contact_InterlocuteursCompte {
            get {
                return ResourceManager.GetString("Contact_InterlocuteursCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Un contact est un compte avec un ou plusieurs rôles : prospect, client, fournisseur ou apporteur.
        /// </summary>
        internal static string Contact_ListeAide {
            get {
                return ResourceManager.GetString("Contact_ListeAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Apporteurs.
        /// </summary>
        internal static string Contact_ListeApporteurs {
            get {
                return ResourceManager.GetString("Contact_ListeApporteurs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clients.
        /// </summary>
        internal static string Contact_ListeClients {
            get {
                return ResourceManager.GetString("Contact_ListeClients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Perdus.
        /// </summary>
        internal static string Contact_ListePerdus {
            get {
                return ResourceManager.GetString("Contact_ListePerdus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prospects.
        /// </summary>
        internal static string Contact_ListeProspects {
            get {
                return ResourceManager.GetString("Contact_ListeProspects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans affaire.
        /// </summary>
        internal static string Contact_ListeSansAffaire {
            get {
                return ResourceManager.GetString("Contact_ListeSansAffaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous.
        /// </summary>
        internal static string Contact_ListeTous {
            get {
                return ResourceManager.GetString("Contact_ListeTous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau.
        /// </summary>
        internal static string Contact_Nouveau {
            get {
                return ResourceManager.GetString("Contact_Nouveau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle affaire du compte.
        /// </summary>
        internal static string Contact_NouvelleAffaire {
            get {
                return ResourceManager.GetString("Contact_NouvelleAffaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle action de suivi.
        /// </summary>
        internal static string Contact_NouvelleNote {
            get {
                return ResourceManager.GetString("Contact_NouvelleNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Particulier.
        /// </summary>
        internal static string Contact_Particulier {
            get {
                return ResourceManager.GetString("Contact_Particulier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les particuliers du fichier autocommerce (compte 411).
        /// </summary>
        internal static string Contact_ParticulierAide {
            get {
                return ResourceManager.GetString("Contact_ParticulierAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Perdu.
        /// </summary>
        internal static string Contact_Perdu {
            get {
                return ResourceManager.GetString("Contact_Perdu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à contacts.
        /// </summary>
        internal static string Contact_Pluriel {
            get {
                return ResourceManager.GetString("Contact_Pluriel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prospect.
        /// </summary>
        internal static string Contact_Prospect {
            get {
                return ResourceManager.GetString("Contact_Prospect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retirer l&apos;interlocuteur.
        /// </summary>
        internal static string Contact_RetirerInterlocuteur {
            get {
                return ResourceManager.GetString("Contact_RetirerInterlocuteur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Apporteur d&apos;affaires.
        /// </summary>
        internal static string Contact_RoleApporteur {
            get {
                return ResourceManager.GetString("Contact_RoleApporteur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Apport d&apos;affaires : un apporteur génère des devis ouvertement.
        /// </summary>
        internal static string Contact_RoleApporteurAide {
            get {
                return ResourceManager.GetString("Contact_RoleApporteurAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fournisseur d&apos;achats.
        /// </summary>
        internal static string Contact_RoleFournisseur {
            get {
                return ResourceManager.GetString("Contact_RoleFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rôles.
        /// </summary>
        internal static string Contact_Roles {
            get {
                return ResourceManager.GetString("Contact_Roles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à contact.
        /// </summary>
        internal static string Contact_Singulier {
            get {
                return ResourceManager.GetString("Contact_Singulier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actions de suivi.
        /// </summary>
        internal static string Contact_SuiviCompte {
            get {
                return ResourceManager.GetString("Contact_SuiviCompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aide.
        /// </summary>
        internal static string Ctl_Aide {
            get {
                return ResourceManager.GetString("Ctl_Aide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coût bulletin.
        /// </summary>
        internal static string Ctl_CoutBulletin {
            get {
                return ResourceManager.GetString("Ctl_CoutBulletin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coût estimé.
        /// </summary>
        internal static string Ctl_CoutEstime {
            get {
                return ResourceManager.GetString("Ctl_CoutEstime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Écart.
        /// </summary>
        internal static string Ctl_Ecart {
            get {
                return ResourceManager.GetString("Ctl_Ecart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Écart (%).
        /// </summary>
        internal static string Ctl_EcartPourcent {
            get {
                return ResourceManager.GetString("Ctl_EcartPourcent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mois.
        /// </summary>
        internal static string Ctl_Mois {
            get {
                return ResourceManager.GetString("Ctl_Mois", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau bulletin.
        /// </summary>
        internal static string Ctx_NouveauBulletin {
            get {
                return ResourceManager.GetString("Ctx_NouveauBulletin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau devis.
        /// </summary>
        internal static string Ctx_NouveauDevis {
            get {
                return ResourceManager.GetString("Ctx_NouveauDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle commande.
        /// </summary>
        internal static string Ctx_NouvelleCommande {
            get {
                return ResourceManager.GetString("Ctx_NouvelleCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle facture.
        /// </summary>
        internal static string Ctx_NouvelleFacture {
            get {
                return ResourceManager.GetString("Ctx_NouvelleFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun fournisseur retenu.
        /// </summary>
        internal static string CVM_AucunFournisseur {
            get {
                return ResourceManager.GetString("CVM_AucunFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À vérifier.
        /// </summary>
        internal static string CVM_AVerifier {
            get {
                return ResourceManager.GetString("CVM_AVerifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à BILAN.
        /// </summary>
        internal static string CVM_Bilan {
            get {
                return ResourceManager.GetString("CVM_Bilan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chantier fermé.
        /// </summary>
        internal static string CVM_ChantierFerme {
            get {
                return ResourceManager.GetString("CVM_ChantierFerme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à EN ATTENTE.
        /// </summary>
        internal static string CVM_EnAttente {
            get {
                return ResourceManager.GetString("CVM_EnAttente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrez d&apos;abord la commande.
        /// </summary>
        internal static string CVM_EnregistrezCommande {
            get {
                return ResourceManager.GetString("CVM_EnregistrezCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture.
        /// </summary>
        internal static string CVM_FacturesFacture {
            get {
                return ResourceManager.GetString("CVM_FacturesFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimé.
        /// </summary>
        internal static string CVM_Imprime {
            get {
                return ResourceManager.GetString("CVM_Imprime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à n&apos;a pas de montant renseigné.
        /// </summary>
        internal static string CVM_MontantExiste {
            get {
                return ResourceManager.GetString("CVM_MontantExiste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remplie.
        /// </summary>
        internal static string CVM_Remplie {
            get {
                return ResourceManager.GetString("CVM_Remplie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reste à facturer.
        /// </summary>
        internal static string CVM_ResteAFacturer {
            get {
                return ResourceManager.GetString("CVM_ResteAFacturer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reste à régler.
        /// </summary>
        internal static string CVM_ResteARegler {
            get {
                return ResourceManager.GetString("CVM_ResteARegler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivi du chantier.
        /// </summary>
        internal static string CVM_Titre {
            get {
                return ResourceManager.GetString("CVM_Titre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVA {0} p. 100.
        /// </summary>
        internal static string CVM_TvaTaux {
            get {
                return ResourceManager.GetString("CVM_TvaTaux", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans catégorie.
        /// </summary>
        internal static string Dep_SansCategorie {
            get {
                return ResourceManager.GetString("Dep_SansCategorie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les activités.
        /// </summary>
        internal static string Det_AfficherLignes {
            get {
                return ResourceManager.GetString("Det_AfficherLignes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher le relevé.
        /// </summary>
        internal static string Det_AfficherReleve {
            get {
                return ResourceManager.GetString("Det_AfficherReleve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune action inscrite dans le fichier.
        /// </summary>
        internal static string Det_AucuneAction {
            get {
                return ResourceManager.GetString("Det_AucuneAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Brut.
        /// </summary>
        internal static string Det_Brut {
            get {
                return ResourceManager.GetString("Det_Brut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Charges patronales.
        /// </summary>
        internal static string Det_ChargesPatronales {
            get {
                return ResourceManager.GetString("Det_ChargesPatronales", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cotisations salariales.
        /// </summary>
        internal static string Det_CotisationsSalariales {
            get {
                return ResourceManager.GetString("Det_CotisationsSalariales", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis en cours.
        /// </summary>
        internal static string Det_DevisEnCours {
            get {
                return ResourceManager.GetString("Det_DevisEnCours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IRPF.
        /// </summary>
        internal static string Det_Irpf {
            get {
                return ResourceManager.GetString("Det_Irpf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prix unitaire HT.
        /// </summary>
        internal static string Det_PrixUnitaireHT {
            get {
                return ResourceManager.GetString("Det_PrixUnitaireHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reste à facturer HT.
        /// </summary>
        internal static string Det_ResteAFacturerHT {
            get {
                return ResourceManager.GetString("Det_ResteAFacturerHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Double-cliquez sur un devis pour l&apos;ouvrir. Espace sur la ligne surlignée : facturez le reste.
        /// </summary>
        internal static string Dev_Bandeau {
            get {
                return ResourceManager.GetString("Dev_Bandeau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun devis dans la liste.
        /// </summary>
        internal static string Devis_AucunDansListe {
            get {
                return ResourceManager.GetString("Devis_AucunDansListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Double-clic : ouvrir le devis.
        /// </summary>
        internal static string Devis_DoubleClic {
            get {
                return ResourceManager.GetString("Devis_DoubleClic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture.
        /// </summary>
        internal static string Devis_Facture {
            get {
                return ResourceManager.GetString("Devis_Facture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche du devis.
        /// </summary>
        internal static string Devis_FicheGroupe {
            get {
                return ResourceManager.GetString("Devis_FicheGroupe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis avec un reste à facturer.
        /// </summary>
        internal static string Devis_ListeAFacturer {
            get {
                return ResourceManager.GetString("Devis_ListeAFacturer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Architecture : les devis pour lesquels des factures de situation ont déjà été émises. La facture finale se crée depuis un devis encore En cours.
        /// </summary>
        internal static string Devis_ListeAide {
            get {
                return ResourceManager.GetString("Devis_ListeAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis en cours.
        /// </summary>
        internal static string Devis_ListeEnCours {
            get {
                return ResourceManager.GetString("Devis_ListeEnCours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis encore non transformés.
        /// </summary>
        internal static string Devis_ListeEnvoyes {
            get {
                return ResourceManager.GetString("Devis_ListeEnvoyes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis ayant donné lieu à une facture.
        /// </summary>
        internal static string Devis_ListeFactures {
            get {
                return ResourceManager.GetString("Devis_ListeFactures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis refusés ou perdus.
        /// </summary>
        internal static string Devis_ListeRefuses {
            get {
                return ResourceManager.GetString("Devis_ListeRefuses", resourceCulture);
            }
        }
    }
}
