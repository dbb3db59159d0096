namespace DalsaLix {
    using System;
    
    
    internal partial class T {
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type :.
        /// </summary>
        internal static string LVM_FiltreSelect {
            get {
                return ResourceManager.GetString("LVM_FiltreSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédent.
        /// </summary>
        internal static string LVM_Precedent {
            get {
                return ResourceManager.GetString("LVM_Precedent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionnez des documents à partir de la page {0}.
        /// </summary>
        internal static string LVM_SelectionnezD {
            get {
                return ResourceManager.GetString("LVM_SelectionnezD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant.
        /// </summary>
        internal static string LVM_Suivant {
            get {
                return ResourceManager.GetString("LVM_Suivant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commandes.
        /// </summary>
        internal static string LVM_TitreCommandes {
            get {
                return ResourceManager.GetString("LVM_TitreCommandes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Devis.
        /// </summary>
        internal static string LVM_TitreDevis {
            get {
                return ResourceManager.GetString("LVM_TitreDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Factures.
        /// </summary>
        internal static string LVM_TitreFactures {
            get {
                return ResourceManager.GetString("LVM_TitreFactures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reçus.
        /// </summary>
        internal static string LVM_TitreReglements {
            get {
                return ResourceManager.GetString("LVM_TitreReglements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Votre application est à jour..
        /// </summary>
        internal static string MAJ_ADejour {
            get {
                return ResourceManager.GetString("MAJ_ADejour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vérifier les mises à jour.
        /// </summary>
        internal static string MAJ_Connexion {
            get {
                return ResourceManager.GetString("MAJ_Connexion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le téléchargement n&apos;a pas abouti. Réessayez plus tard ou installez manuellement la mise à jour depuis le site.
        /// </summary>
        internal static string MAJ_Echec {
            get {
                return ResourceManager.GetString("MAJ_Echec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise à jour téléchargée. Lormevan s&apos;ouvrira alors : faites glisser l&apos;application dans le dossier Applications (remplacer). Relancez ensuite Lormevan normalement..
        /// </summary>
        internal static string MAJ_Installation {
            get {
                return ResourceManager.GetString("MAJ_Installation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Installer maintenant.
        /// </summary>
        internal static string MAJ_InstallerMaintenant {
            get {
                return ResourceManager.GetString("MAJ_InstallerMaintenant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous télécharger cette mise à jour maintenant ? L&apos;installation démarrera ensuite automatiquement (l&apos;application se fermera puis rouvrira d&apos;elle-même).
        /// </summary>
        internal static string MAJ_InstallerQuestion {
            get {
                return ResourceManager.GetString("MAJ_InstallerQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Télécharger la mise à jour.
        /// </summary>
        internal static string MAJ_Manuelle {
            get {
                return ResourceManager.GetString("MAJ_Manuelle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mettre à jour vers la version {0} ?.
        /// </summary>
        internal static string MAJ_Mettre {
            get {
                return ResourceManager.GetString("MAJ_Mettre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous télécharger cette mise à jour maintenant ? L&apos;installation démarrera ensuite automatiquement (Windows quittera temporairement puis se rouvrira tout seul).
        /// </summary>
        internal static string MAJ_NouvelleSousTitre {
            get {
                return ResourceManager.GetString("MAJ_NouvelleSousTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;installation va démarrer : Windows va se fermer et le programme placé dans {0} sera lancé automatiquement pour remplacer l&apos;application. Enregistrez votre travail en cours avant de continuer. Continuer et quitter maintenant ?.
        /// </summary>
        internal static string MAJ_NouvelleSousTitreWindows {
            get {
                return ResourceManager.GetString("MAJ_NouvelleSousTitreWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle version disponible.
        /// </summary>
        internal static string MAJ_NouvelleTitre {
            get {
                return ResourceManager.GetString("MAJ_NouvelleTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Plus tard.
        /// </summary>
        internal static string MAJ_PlusTard {
            get {
                return ResourceManager.GetString("MAJ_PlusTard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Quitter et mettre à jour.
        /// </summary>
        internal static string MAJ_QuitterPourInstaller {
            get {
                return ResourceManager.GetString("MAJ_QuitterPourInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une nouvelle version de Lormevan est disponible sur le site. Voulez-vous télécharger cette mise à jour maintenant ? Une fois le fichier téléchargé, un message vous donnera la marche à suivre pour l&apos;installation..
        /// </summary>
        internal static string MAJ_QuoiDeNeufSousTitre {
            get {
                return ResourceManager.GetString("MAJ_QuoiDeNeufSousTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Quoi de neuf ?.
        /// </summary>
        internal static string MAJ_QuoiDeNeufTitre {
            get {
                return ResourceManager.GetString("MAJ_QuoiDeNeufTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à (pas de note pour cette version).
        /// </summary>
        internal static string MAJ_SansNotes {
            get {
                return ResourceManager.GetString("MAJ_SansNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Site de mises à jour : .
        /// </summary>
        internal static string MAJ_SiteInjoignable {
            get {
                return ResourceManager.GetString("MAJ_SiteInjoignable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taille : {0}..
        /// </summary>
        internal static string MAJ_Taille {
            get {
                return ResourceManager.GetString("MAJ_Taille", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taille du téléchargement : {0}.
        /// </summary>
        internal static string MAJ_TailleSeule {
            get {
                return ResourceManager.GetString("MAJ_TailleSeule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Téléchargement en cours...
        /// </summary>
        internal static string MAJ_Telechargement {
            get {
                return ResourceManager.GetString("MAJ_Telechargement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le téléchargement n&apos;a pas abouti : .
        /// </summary>
        internal static string MAJ_TelechargementEchec {
            get {
                return ResourceManager.GetString("MAJ_TelechargementEchec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affectations.
        /// </summary>
        internal static string Menu_Affectations {
            get {
                return ResourceManager.GetString("Menu_Affectations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aide.
        /// </summary>
        internal static string Menu_Aide {
            get {
                return ResourceManager.GetString("Menu_Aide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À propos de Lormevan.
        /// </summary>
        internal static string Menu_APropos {
            get {
                return ResourceManager.GetString("Menu_APropos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune fenêtre d&apos;affectation ouverte.
        /// </summary>
        internal static string Menu_AucuneFenetre {
            get {
                return ResourceManager.GetString("Menu_AucuneFenetre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à (aucun).
        /// </summary>
        internal static string Menu_AucunResponsable {
            get {
                return ResourceManager.GetString("Menu_AucunResponsable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comptes bancaires de la société.
        /// </summary>
        internal static string Menu_Banque {
            get {
                return ResourceManager.GetString("Menu_Banque", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des bulletins qui n’ont pas pu être affectés aux salariés.
        /// </summary>
        internal static string Menu_BulletinsErreur {
            get {
                return ResourceManager.GetString("Menu_BulletinsErreur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Catégories de travaux et articles.
        /// </summary>
        internal static string Menu_Categories {
            get {
                return ResourceManager.GetString("Menu_Categories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changer de société….
        /// </summary>
        internal static string Menu_ChangerSociete {
            get {
                return ResourceManager.GetString("Menu_ChangerSociete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte courant.
        /// </summary>
        internal static string Menu_CompteCourant {
            get {
                return ResourceManager.GetString("Menu_CompteCourant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Configuration.
        /// </summary>
        internal static string Menu_Configuration {
            get {
                return ResourceManager.GetString("Menu_Configuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Corps de métier.
        /// </summary>
        internal static string Menu_CorpsMetier {
            get {
                return ResourceManager.GetString("Menu_CorpsMetier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Demander de l’aide.
        /// </summary>
        internal static string Menu_DemanderAide {
            get {
                return ResourceManager.GetString("Menu_DemanderAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Demandes de prix.
        /// </summary>
        internal static string Menu_DemandesPrix {
            get {
                return ResourceManager.GetString("Menu_DemandesPrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déplier tout.
        /// </summary>
        internal static string Menu_Deplier {
            get {
                return ResourceManager.GetString("Menu_Deplier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglages de l’expéditeur.
        /// </summary>
        internal static string Menu_EmailsSmtp {
            get {
                return ResourceManager.GetString("Menu_EmailsSmtp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exporter les fiches (.gestor)….
        /// </summary>
        internal static string Menu_ExporterGestor {
            get {
                return ResourceManager.GetString("Menu_ExporterGestor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Factures à réclamer.
        /// </summary>
        internal static string Menu_FacturesAReclamer {
            get {
                return ResourceManager.GetString("Menu_FacturesAReclamer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Factures à réclamer - Payé.
        /// </summary>
        internal static string Menu_FacturesAReclamerPaye {
            get {
                return ResourceManager.GetString("Menu_FacturesAReclamerPaye", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fenêtre.
        /// </summary>
        internal static string Menu_Fenetre {
            get {
                return ResourceManager.GetString("Menu_Fenetre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fichier.
        /// </summary>
        internal static string Menu_Fichier {
            get {
                return ResourceManager.GetString("Menu_Fichier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Frais généraux.
        /// </summary>
        internal static string Menu_Frais {
            get {
                return ResourceManager.GetString("Menu_Frais", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer des dépenses en PDF….
        /// </summary>
        internal static string Menu_ImporterDepenses {
            get {
                return ResourceManager.GetString("Menu_ImporterDepenses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer des devis en PDF….
        /// </summary>
        internal static string Menu_ImporterDevis {
            get {
                return ResourceManager.GetString("Menu_ImporterDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer un envoi par e-mail ….
        /// </summary>
        internal static string Menu_ImporterParMail {
            get {
                return ResourceManager.GetString("Menu_ImporterParMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à État des impôts.
        /// </summary>
        internal static string Menu_Impots {
            get {
                return ResourceManager.GetString("Menu_Impots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mes infos.
        /// </summary>
        internal static string Menu_JeSuis {
            get {
                return ResourceManager.GetString("Menu_JeSuis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours fériés et salariés absents.
        /// </summary>
        internal static string Menu_JoursFeries {
            get {
                return ResourceManager.GetString("Menu_JoursFeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Langue.
        /// </summary>
        internal static string Menu_Langue {
            get {
                return ResourceManager.GetString("Menu_Langue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des chantiers.
        /// </summary>
        internal static string Menu_ListeChantiers {
            get {
                return ResourceManager.GetString("Menu_ListeChantiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des commandes.
        /// </summary>
        internal static string Menu_ListeCommandes {
            get {
                return ResourceManager.GetString("Menu_ListeCommandes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des devis clients.
        /// </summary>
        internal static string Menu_ListeDevisClients {
            get {
                return ResourceManager.GetString("Menu_ListeDevisClients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des factures.
        /// </summary>
        internal static string Menu_ListeFactures {
            get {
                return ResourceManager.GetString("Menu_ListeFactures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des salariés.
        /// </summary>
        internal static string Menu_ListeSalaries {
            get {
                return ResourceManager.GetString("Menu_ListeSalaries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Liste des tiers.
        /// </summary>
        internal static string Menu_ListeTiers {
            get {
                return ResourceManager.GetString("Menu_ListeTiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ma société.
        /// </summary>
        internal static string Menu_MaSociete {
            get {
                return ResourceManager.GetString("Menu_MaSociete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mes actions.
        /// </summary>
        internal static string Menu_MesActions {
            get {
                return ResourceManager.GetString("Menu_MesActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise à jour.
        /// </summary>
        internal static string Menu_MiseAJour {
            get {
                return ResourceManager.GetString("Menu_MiseAJour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Origines.
        /// </summary>
        internal static string Menu_Origines {
            get {
                return ResourceManager.GetString("Menu_Origines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Outils.
        /// </summary>
        internal static string Menu_Outils {
            get {
                return ResourceManager.GetString("Menu_Outils", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir Lormevan dans le navigateur….
        /// </summary>
        internal static string Menu_OuvrirShell {
            get {
                return ResourceManager.GetString("Menu_OuvrirShell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Planning des chantiers.
        /// </summary>
        internal static string Menu_PlanningChantiers {
            get {
                return ResourceManager.GetString("Menu_PlanningChantiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Planning des salariés.
        /// </summary>
        internal static string Menu_PlanningSalaries {
            get {
                return ResourceManager.GetString("Menu_PlanningSalaries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Quitter l’application.
        /// </summary>
        internal static string Menu_Quitter {
            get {
                return ResourceManager.GetString("Menu_Quitter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapprochement manuel.
        /// </summary>
        internal static string Menu_RapprochementManuel {
            get {
                return ResourceManager.GetString("Menu_RapprochementManuel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rattraper cotisations sociales.
        /// </summary>
        internal static string Menu_RattraperSociales {
            get {
                return ResourceManager.GetString("Menu_RattraperSociales", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglages.
        /// </summary>
        internal static string Menu_Reglages {
            get {
                return ResourceManager.GetString("Menu_Reglages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relevés.
        /// </summary>
        internal static string Menu_Releves {
            get {
                return ResourceManager.GetString("Menu_Releves", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relevés importés.
        /// </summary>
        internal static string Menu_RelevesImportes {
            get {
                return ResourceManager.GetString("Menu_RelevesImportes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Replier tout.
        /// </summary>
        internal static string Menu_Replier {
            get {
                return ResourceManager.GetString("Menu_Replier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Responsables.
        /// </summary>
        internal static string Menu_Responsables {
            get {
                return ResourceManager.GetString("Menu_Responsables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Scénarios commerciaux.
        /// </summary>
        internal static string Menu_Scenarios {
            get {
                return ResourceManager.GetString("Menu_Scenarios", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Site de l’application.
        /// </summary>
        internal static string Menu_SiteApp {
            get {
                return ResourceManager.GetString("Menu_SiteApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer les fiches (.gestor)….
        /// </summary>
        internal static string Menu_SupprimerGestor {
            get {
                return ResourceManager.GetString("Menu_SupprimerGestor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tableau de bord.
        /// </summary>
        internal static string Menu_TableauDeBord {
            get {
                return ResourceManager.GetString("Menu_TableauDeBord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toutes les actions.
        /// </summary>
        internal static string Menu_ToutesActions {
            get {
                return ResourceManager.GetString("Menu_ToutesActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trésorerie.
        /// </summary>
        internal static string Menu_Tresorerie {
            get {
                return ResourceManager.GetString("Menu_Tresorerie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unités.
        /// </summary>
        internal static string Menu_Unites {
            get {
                return ResourceManager.GetString("Menu_Unites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte WhatsApp Business.
        /// </summary>
        internal static string Menu_Whatsapp {
            get {
                return ResourceManager.GetString("Menu_Whatsapp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pas de chantier ouvert.
        /// </summary>
        internal static string Mob_SansChantiers {
            get {
                return ResourceManager.GetString("Mob_SansChantiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Achats.
        /// </summary>
        internal static string Mobile_Achats {
            get {
                return ResourceManager.GetString("Mobile_Achats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Action faite.
        /// </summary>
        internal static string Mobile_ActionFaite {
            get {
                return ResourceManager.GetString("Mobile_ActionFaite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actions.
        /// </summary>
        internal static string Mobile_Actions {
            get {
                return ResourceManager.GetString("Mobile_Actions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À réclamer.
        /// </summary>
        internal static string Mobile_AReclamer {
            get {
                return ResourceManager.GetString("Mobile_AReclamer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune absence sur cette période.
        /// </summary>
        internal static string Mobile_AucuneAbsence {
            get {
                return ResourceManager.GetString("Mobile_AucuneAbsence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changer de société.
        /// </summary>
        internal static string Mobile_ChangerSociete {
            get {
                return ResourceManager.GetString("Mobile_ChangerSociete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir le fournisseur de cette commande :.
        /// </summary>
        internal static string Mobile_ChoisirFournisseur {
            get {
                return ResourceManager.GetString("Mobile_ChoisirFournisseur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commandes.
        /// </summary>
        internal static string Mobile_Commandes {
            get {
                return ResourceManager.GetString("Mobile_Commandes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contacts de mon Mac et actions commerciales.
        /// </summary>
        internal static string Mobile_Crm {
            get {
                return ResourceManager.GetString("Mobile_Crm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déconnexion.
        /// </summary>
        internal static string Mobile_Deconnexion {
            get {
                return ResourceManager.GetString("Mobile_Deconnexion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utiliser Face ID.
        /// </summary>
        internal static string Mobile_FaceId {
            get {
                return ResourceManager.GetString("Mobile_FaceId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réclamer au client.
        /// </summary>
        internal static string Mobile_Gestion {
            get {
                return ResourceManager.GetString("Mobile_Gestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à heures.
        /// </summary>
        internal static string Mobile_Heures {
            get {
                return ResourceManager.GetString("Mobile_Heures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à jours.
        /// </summary>
        internal static string Mobile_Jours {
            get {
                return ResourceManager.GetString("Mobile_Jours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à lignes.
        /// </summary>
        internal static string Mobile_Lignes {
            get {
                return ResourceManager.GetString("Mobile_Lignes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau prospect.
        /// </summary>
        internal static string Mobile_NouveauProspect {
            get {
                return ResourceManager.GetString("Mobile_NouveauProspect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle note.
        /// </summary>
        internal static string Mobile_NouvelleNote {
            get {
                return ResourceManager.GetString("Mobile_NouvelleNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle version.
        /// </summary>
        internal static string Mobile_NouvelleVersion {
            get {
                return ResourceManager.GetString("Mobile_NouvelleVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglages.
        /// </summary>
        internal static string Mobile_Reglages {
            get {
                return ResourceManager.GetString("Mobile_Reglages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Se souvenir de moi sur cet appareil.
        /// </summary>
        internal static string Mobile_SeSouvenir {
            get {
                return ResourceManager.GetString("Mobile_SeSouvenir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Site de l’application.
        /// </summary>
        internal static string Mobile_SiteApp {
            get {
                return ResourceManager.GetString("Mobile_SiteApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tout afficher.
        /// </summary>
        internal static string Mobile_ToutAfficher {
            get {
                return ResourceManager.GetString("Mobile_ToutAfficher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trésorerie du mois.
        /// </summary>
        internal static string Mobile_TresorerieMois {
            get {
                return ResourceManager.GetString("Mobile_TresorerieMois", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à À réclamer à {0}.
        /// </summary>
        internal static string Mod_AReclamerA {
            get {
                return ResourceManager.GetString("Mod_AReclamerA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Frais généraux de l’entreprise.
        /// </summary>
        internal static string Mod_ChantierFraisGeneraux {
            get {
                return ResourceManager.GetString("Mod_ChantierFraisGeneraux", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chantier interne simple.
        /// </summary>
        internal static string Mod_ChantierInterne {
            get {
                return ResourceManager.GetString("Mod_ChantierInterne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        internal static string Mod_ChantierType {
            get {
                return ResourceManager.GetString("Mod_ChantierType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saisir la commande sur la société.
        /// </summary>
        internal static string Mod_CibleCommande {
            get {
                return ResourceManager.GetString("Mod_CibleCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saisir la marge sur la société.
        /// </summary>
        internal static string Mod_CibleFacture {
            get {
                return ResourceManager.GetString("Mod_CibleFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saisir le réglement sur la société.
        /// </summary>
        internal static string Mod_CibleReglement {
            get {
                return ResourceManager.GetString("Mod_CibleReglement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saisir le bulletin sur la société.
        /// </summary>
        internal static string Mod_CibleSalaire {
            get {
                return ResourceManager.GetString("Mod_CibleSalaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contact depuis les contacts.
        /// </summary>
        internal static string Mod_ContactNum {
            get {
                return ResourceManager.GetString("Mod_ContactNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commande fournisseur validée.
        /// </summary>
        internal static string Mod_DescCommande {
            get {
                return ResourceManager.GetString("Mod_DescCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Facture client émise.
        /// </summary>
        internal static string Mod_DescFacture {
            get {
                return ResourceManager.GetString("Mod_DescFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bulletin de paie saisi.
        /// </summary>
        internal static string Mod_DescSalaire {
            get {
                return ResourceManager.GetString("Mod_DescSalaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Extra.
        /// </summary>
        internal static string Mod_Extra {
            get {
                return ResourceManager.GetString("Mod_Extra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fermé.
        /// </summary>
        internal static string Mod_Ferme {
            get {
                return ResourceManager.GetString("Mod_Ferme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En attente.
        /// </summary>
        internal static string Mod_ModeAttente {
            get {
                return ResourceManager.GetString("Mod_ModeAttente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En attente (carte).
        /// </summary>
        internal static string Mod_ModeAttenteCb {
            get {
                return ResourceManager.GetString("Mod_ModeAttenteCb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvert.
        /// </summary>
        internal static string Mod_Ouvert {
            get {
                return ResourceManager.GetString("Mod_Ouvert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prospect depuis les contacts.
        /// </summary>
        internal static string Mod_ProspectNum {
            get {
                return ResourceManager.GetString("Mod_ProspectNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglé en acompte.
        /// </summary>
        internal static string Mod_RegleAcompte {
            get {
                return ResourceManager.GetString("Mod_RegleAcompte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglé par bulletin.
        /// </summary>
        internal static string Mod_RegleBulletin {
            get {
                return ResourceManager.GetString("Mod_RegleBulletin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réglé par facture.
        /// </summary>
        internal static string Mod_RegleFacture {
            get {
                return ResourceManager.GetString("Mod_RegleFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rien à régler.
        /// </summary>
        internal static string Mod_RegleRien {
            get {
                return ResourceManager.GetString("Mod_RegleRien", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salarié depuis les contacts.
        /// </summary>
        internal static string Mod_SalarieNum {
            get {
                return ResourceManager.GetString("Mod_SalarieNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans salarié(e).
        /// </summary>
        internal static string Mod_SansSalarie {
            get {
                return ResourceManager.GetString("Mod_SansSalarie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans tiers.
        /// </summary>
        internal static string Mod_SansTiers {
            get {
                return ResourceManager.GetString("Mod_SansTiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention : {0} ont été modifiées ou supprimées par quelqu’un d’autre depuis l’ouverture. Confirmer quand même ?.
        /// </summary>
        internal static string Msg_ConflitPerdues {
            get {
                return ResourceManager.GetString("Msg_ConflitPerdues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette fenêtre affiche des informations plus récentes que celles enregistrées. Recharger d’abord, ou continuer quand même ?.
        /// </summary>
        internal static string Msg_ConflitRecharger {
            get {
                return ResourceManager.GetString("Msg_ConflitRecharger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rien à enregistrer.
        /// </summary>
        internal static string Msg_RienEnregistre {
            get {
                return ResourceManager.GetString("Msg_RienEnregistre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sans date.
        /// </summary>
        internal static string Msg_SansDate {
            get {
                return ResourceManager.GetString("Msg_SansDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le {0} à : {1}.
        /// </summary>
        internal static string Note_AvertiLe {
            get {
                return ResourceManager.GetString("Note_AvertiLe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertir de la prochaine action dans ce nombre de jours (0 : ce jour)....
        /// </summary>
        internal static string Note_AvertirJours {
            get {
                return ResourceManager.GetString("Note_AvertirJours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clôturée.
        /// </summary>
        internal static string Note_ClotureeCase {
            get {
                return ResourceManager.GetString("Note_ClotureeCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clôturer la précédente et saisir ce qui se passe maintenant.
        /// </summary>
        internal static string Note_CloturerEtNouvelle {
            get {
                return ResourceManager.GetString("Note_CloturerEtNouvelle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisez ce raccourci : le 13 vous êtes chez le client, et vous notez en une fois le 12 (voir, message laissé ou mail envoyé), et formulez le 13 (le client vous relance par mail ce soir).
        /// </summary>
        internal static string Note_CloturerEtNouvelleAide {
            get {
                return ResourceManager.GetString("Note_CloturerEtNouvelleAide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Datée dans le passé (rattrapage d’historique).
        /// </summary>
        internal static string Note_DatePassee {
            get {
                return ResourceManager.GetString("Note_DatePassee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prochaine action à mener avant le :.
        /// </summary>
        internal static string Note_DateProchaineAction {
            get {
                return ResourceManager.GetString("Note_DateProchaineAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Destinataires (e-mails prénom nom, un par ligne, ou pris dans les contacts) :.
        /// </summary>
        internal static string Note_DestinatairesEmail {
            get {
                return ResourceManager.GetString("Note_DestinatairesEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer l’action.
        /// </summary>
        internal static string Note_ImprimerAction {
            get {
                return ResourceManager.GetString("Note_ImprimerAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer l’action de {0}.
        /// </summary>
        internal static string Note_ImprimerActionNom {
            get {
                return ResourceManager.GetString("Note_ImprimerActionNom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle action (sans le client derrière cette fenêtre).
        /// </summary>
        internal static string Note_NouvelleAction {
            get {
                return ResourceManager.GetString("Note_NouvelleAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouvelle action pour ce même prospect.
        /// </summary>
        internal static string Note_NouvelleActionMemeProspect {
            get {
                return ResourceManager.GetString("Note_NouvelleActionMemeProspect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renseignez au moins un destinataire.
        /// </summary>
        internal static string Note_PasDestinataire {
            get {
                return ResourceManager.GetString("Note_PasDestinataire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Action précédente sur cette même liste (prochaine ou à venir).
        /// </summary>
        internal static string Note_PrecedenteListe {
            get {
                return ResourceManager.GetString("Note_PrecedenteListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prochaine action.
        /// </summary>
        internal static string Note_ProchaineActionTitre {
            get {
                return ResourceManager.GetString("Note_ProchaineActionTitre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Action suivante sur cette même liste (prochaine ou à venir).
        /// </summary>
        internal static string Note_SuivanteListe {
            get {
                return ResourceManager.GetString("Note_SuivanteListe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Note :.
        /// </summary>
        internal static string Note_Texte {
            get {
                return ResourceManager.GetString("Note_Texte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau(elle)....
        /// </summary>
        internal static string Origine_Nouvelle {
            get {
                return ResourceManager.GetString("Origine_Nouvelle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiements du salarié.
        /// </summary>
        internal static string PaiePerso_Paiements {
            get {
                return ResourceManager.GetString("PaiePerso_Paiements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouté le {0}..
        /// </summary>
        internal static string Pdf_AjouteLe {
            get {
                return ResourceManager.GetString("Pdf_AjouteLe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiement(s) par banque, montant et sens (paiement ou encaissement)..
        /// </summary>
        internal static string Pdf_Banque {
            get {
                return ResourceManager.GetString("Pdf_Banque", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Banque, montant.
        /// </summary>
        internal static string Pdf_BanqueCourt {
            get {
                return ResourceManager.GetString("Pdf_BanqueCourt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun chantier à choisir..
        /// </summary>
        internal static string Pdf_ChantierAChoisir {
            get {
                return ResourceManager.GetString("Pdf_ChantierAChoisir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le compte courant n’a pas pu être lu : {0}.
        /// </summary>
        internal static string Pdf_CompteCourantNonLu {
            get {
                return ResourceManager.GetString("Pdf_CompteCourantNonLu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déjà enregistré en bulletin de salaire.
        /// </summary>
        internal static string Pdf_DejaBulletin {
            get {
                return ResourceManager.GetString("Pdf_DejaBulletin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déjà enregistré en commande.
        /// </summary>
        internal static string Pdf_DejaCommande {
            get {
                return ResourceManager.GetString("Pdf_DejaCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déjà enregistré en compte courant.
        /// </summary>
        internal static string Pdf_DejaCompteCourant {
            get {
                return ResourceManager.GetString("Pdf_DejaCompteCourant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déjà enregistré en facture.
        /// </summary>
        internal static string Pdf_DejaFacture {
            get {
                return ResourceManager.GetString("Pdf_DejaFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déjà enregistré en impôt.
        /// </summary>
        internal static string Pdf_DejaImpot {
            get {
                return ResourceManager.GetString("Pdf_DejaImpot", resourceCulture);
            }
        }
        
        internal static string Pdf_DejaNom {
            get {
                return ResourceManager.GetString("Pdf_DejaNom", resourceCulture);
            }
        }
        
        internal static string Pdf_DejaNomCompte {
            get {
                return ResourceManager.GetString("Pdf_DejaNomCompte", resourceCulture);
            }
        }
        
        internal static string Pdf_DejaPref {
            get {
                return ResourceManager.GetString("Pdf_DejaPref", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Désignations des lignes, en plus du montant global..
        /// </summary>
        internal static string Pdf_Designation {
            get {
                return ResourceManager.GetString("Pdf_Designation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documents.
        /// </summary>
        internal static string Pdf_Documents {
            get {
                return ResourceManager.GetString("Pdf_Documents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document enregistré : {0}.
        /// </summary>
        internal static string Pdf_EnregistreDocuments {
            get {
                return ResourceManager.GetString("Pdf_EnregistreDocuments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Montant de l’impôt, à comparer à votre avis.
        /// </summary>
        internal static string Pdf_ImpotMontant {
            get {
                return ResourceManager.GetString("Pdf_ImpotMontant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le relevé d’impôt n’a pas pu être lu automatiquement : {0}.
        /// </summary>
        internal static string Pdf_ImpotNonLu {
            get {
                return ResourceManager.GetString("Pdf_ImpotNonLu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le PDF n’a pas pu être lu..
        /// </summary>
        internal static string Pdf_LectureImpossible {
            get {
                return ResourceManager.GetString("Pdf_LectureImpossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiement par carte : {0} le {1}..
        /// </summary>
        internal static string Pdf_PaiementCarte {
            get {
                return ResourceManager.GetString("Pdf_PaiementCarte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pas encore enregistré comme facture..
        /// </summary>
        internal static string Pdf_PasFacture {
            get {
                return ResourceManager.GetString("Pdf_PasFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rattachée à une commande.
        /// </summary>
        internal static string Pdf_RattacheeCommande {
            get {
                return ResourceManager.GetString("Pdf_RattacheeCommande", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Relevé {0} déjà rapproché dans la fiche de ce salarié..
        /// </summary>
        internal static string Pdf_ReleveDejaRapproche {
            get {
                return ResourceManager.GetString("Pdf_ReleveDejaRapproche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salarié non trouvé : {0}.
        /// </summary>
        internal static string Pdf_SalarieNonTrouve {
            get {
                return ResourceManager.GetString("Pdf_SalarieNonTrouve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Numéro ajouté. Attention : pour les lignes d’articles déjà saisies dans la fiche, ce numéro doit encore être à la fin de chaque ligne concernée. Cela ne change rien à ce qui est noté dans chaque ligne. Propager maintenant ?.
        /// </summary>
        internal static string Pdf_SansNotes {
            get {
                return ResourceManager.GetString("Pdf_SansNotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter une photo.
        /// </summary>
        internal static string Photo_Ajouter {
            get {
                return ResourceManager.GetString("Photo_Ajouter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rectangle :.
        /// </summary>
        internal static string Photo_Annotation {
            get {
                return ResourceManager.GetString("Photo_Annotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune photo pour le moment..
        /// </summary>
        internal static string Photo_Aucune {
            get {
                return ResourceManager.GetString("Photo_Aucune", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrez la fiche d’abord..
        /// </summary>
        internal static string Photo_AucuneMobile {
            get {
                return ResourceManager.GetString("Photo_AucuneMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Quels documents de cette fiche inclure ?.
        /// </summary>
        internal static string Photo_CetteFiche {
            get {
                return ResourceManager.GetString("Photo_CetteFiche", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisies.
        /// </summary>
        internal static string Photo_Choisies {
            get {
                return ResourceManager.GetString("Photo_Choisies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisir le dossier des photos synchronisé depuis un iPhone ou un iPad.
        /// </summary>
        internal static string Photo_ChoisirDossier {
            get {
                return ResourceManager.GetString("Photo_ChoisirDossier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photos directement depuis la bibliothèque du téléphone ..
        /// </summary>
        internal static string Photo_ChoixLigne {
            get {
                return ResourceManager.GetString("Photo_ChoixLigne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photos directement depuis le Mac connecté par câble..
        /// </summary>
        internal static string Photo_ChoixLigneWindows {
            get {
                return ResourceManager.GetString("Photo_ChoixLigneWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compte :.
        /// </summary>
        internal static string Photo_Compte {
            get {
                return ResourceManager.GetString("Photo_Compte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retirer cette photo de la fiche ?.
        /// </summary>
        internal static string Photo_ConfirmerSuppression {
            get {
                return ResourceManager.GetString("Photo_ConfirmerSuppression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer depuis un Mac : …
        /// </summary>
        internal static string Photo_DepuisMac {
            get {
                return ResourceManager.GetString("Photo_DepuisMac", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer depuis un iPhone ou iPad (par câble) : …
        /// </summary>
        internal static string Photo_DepuisMacWindows {
            get {
                return ResourceManager.GetString("Photo_DepuisMacWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photo disparue (supprimée de la fiche ou du disque).
        /// </summary>
        internal static string Photo_Disparue {
            get {
                return ResourceManager.GetString("Photo_Disparue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En attente.
        /// </summary>
        internal static string Photo_EnAttente {
            get {
                return ResourceManager.GetString("Photo_EnAttente", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrez d’abord la fiche (Cmd+S) avant d’ajouter des photos..
        /// </summary>
        internal static string Photo_EnregistrezAvant {
            get {
                return ResourceManager.GetString("Photo_EnregistrezAvant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exportées (vers Google Drive) : {0}.
        /// </summary>
        internal static string Photo_Exportees {
            get {
                return ResourceManager.GetString("Photo_Exportees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exporter vers Google Drive : tout l’historique, un mois, une semaine, un jour OU les photos cochées (bouton Choix ↑ dessus). Première fois : {0}  Mois : {1}  Semaine : {2}  Jour : {3}  Tout  Problème de date : l’heure s’affiche bien, pas de solution tout de suite. Ne sera pas demandé à la prochaine fois..
        /// </summary>
        internal static string Photo_Exporter {
            get {
                return ResourceManager.GetString("Photo_Exporter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fiche - avec photos.
        /// </summary>
        internal static string Photo_FicheAvecPhotos {
            get {
                return ResourceManager.GetString("Photo_FicheAvecPhotos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photos au format HEIC : non prises en charge (problème d’encodage sur ce format), elles seront simplement ignorées. {0}  Pour les intégrer : les ouvrir dans l’Aperçu, puis Fichier ▸ Exporter en JPEG, et les importer en JPEG..
        /// </summary>
        internal static string Photo_HeicNonPrisEnCharge {
            get {
                return ResourceManager.GetString("Photo_HeicNonPrisEnCharge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photos ignorées : {0}.
        /// </summary>
        internal static string Photo_HeicOmises {
            get {
                return ResourceManager.GetString("Photo_HeicOmises", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photo illisible..
        /// </summary>
        internal static string Photo_Illisible {
            get {
                return ResourceManager.GetString("Photo_Illisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimable.
        /// </summary>
        internal static string Photo_Imprimable {
            get {
                return ResourceManager.GetString("Photo_Imprimable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimée dans {0}.
        /// </summary>
        internal static string Photo_ImprimeeDans {
            get {
                return ResourceManager.GetString("Photo_ImprimeeDans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible d’enregistrer la photo pour le partage..
        /// </summary>
        internal static string Photo_PartageImpossible {
            get {
                return ResourceManager.GetString("Photo_PartageImpossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Partager depuis Lormevan : …
        /// </summary>
        internal static string Photo_Partager {
            get {
                return ResourceManager.GetString("Photo_Partager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Partager la photo.
        /// </summary>
        internal static string Photo_PartagerMobile {
            get {
                return ResourceManager.GetString("Photo_PartagerMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photothèque.
        /// </summary>
        internal static string Photo_Phototheque {
            get {
                return ResourceManager.GetString("Photo_Phototheque", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prendre une photo avec l’appareil : …
        /// </summary>
        internal static string Photo_Prendre {
            get {
                return ResourceManager.GetString("Photo_Prendre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document déjà enregistré en affaire..
        /// </summary>
        internal static string Photo_ProvAffaire {
            get {
                return ResourceManager.GetString("Photo_ProvAffaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document déjà enregistré dans un chantier..
        /// </summary>
        internal static string Photo_ProvChantier {
            get {
                return ResourceManager.GetString("Photo_ProvChantier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document déjà enregistré en contact..
        /// </summary>
        internal static string Photo_ProvContact {
            get {
                return ResourceManager.GetString("Photo_ProvContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document déjà enregistré en devis..
        /// </summary>
        internal static string Photo_ProvDevis {
            get {
                return ResourceManager.GetString("Photo_ProvDevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Document déjà enregistré en facture..
        /// </summary>
        internal static string Photo_ProvFacture {
            get {
                return ResourceManager.GetString("Photo_ProvFacture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refusées.
        /// </summary>
        internal static string Photo_Refusees {
            get {
                return ResourceManager.GetString("Photo_Refusees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer la photo.
        /// </summary>
        internal static string Photo_Supprimer {
            get {
                return ResourceManager.GetString("Photo_Supprimer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Photos.
        /// </summary>
        internal static string Photo_Titre {
            get {
                return ResourceManager.GetString("Photo_Titre", resourceCulture);
            }
        }
    }
}
