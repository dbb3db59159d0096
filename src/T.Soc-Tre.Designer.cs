namespace DalsaLix
{
    internal partial class T
    {
        /// <summary>
        /// Each property in this class returns one interface text, looked up on every read by a key
        /// that must match the resource entry exactly. The key is a plain string, so renaming a
        /// property does not rename its entry. Keep the key and the name identical.
        /// </summary>
        internal static string Soc_Masque
        {
            get
            {
                // GetString uses resourceCulture when it is set, and otherwise the current UI
                // culture. It falls back through parent cultures to the neutral resources. If no
                // culture has the key, it returns null rather than throwing, so a missing entry
                // shows up later as an empty label or a null in string formatting.
                return ResourceManager.GetString("Soc_Masque", resourceCulture);
            }
        }
        internal static string Soc_MasqueAide
        {
            get
            {
                // Nothing is cached here. If the culture changes at runtime, later reads return
                // the new language, but texts already copied into bound controls keep the old one.
                return ResourceManager.GetString("Soc_MasqueAide", resourceCulture);
            }
        }
        internal static string Soc_MdpAucun
        {
            get
            {
                // The key comparison is case-sensitive by default. "Soc_mdpAucun" would not find
                // this entry.
                return ResourceManager.GetString("Soc_MdpAucun", resourceCulture);
            }
        }
        internal static string Soc_MdpIllisible
        {
            get
            {
                return ResourceManager.GetString("Soc_MdpIllisible", resourceCulture);
            }
        }
        internal static string Soc_Mentions
        {
            get
            {
                return ResourceManager.GetString("Soc_Mentions", resourceCulture);
            }
        }
        internal static string Soc_Modifier
        {
            get
            {
                return ResourceManager.GetString("Soc_Modifier", resourceCulture);
            }
        }
        internal static string Soc_MotDePasse
        {
            get
            {
                return ResourceManager.GetString("Soc_MotDePasse", resourceCulture);
            }
        }
        internal static string Soc_NouveauMotDePasse
        {
            get
            {
                // When adding a text, add the entry to the neutral resources and to every
                // translated resource. A culture that lacks an entry silently falls back to the
                // neutral text instead of failing.
                return ResourceManager.GetString("Soc_NouveauMotDePasse", resourceCulture);
            }
        }
        internal static string Soc_NouvelleCleDeepL
        {
            get
            {
                return ResourceManager.GetString("Soc_NouvelleCleDeepL", resourceCulture);
            }
        }
        internal static string Soc_NumeroFiscal
        {
            get
            {
                return ResourceManager.GetString("Soc_NumeroFiscal", resourceCulture);
            }
        }
        internal static string Soc_NumeroGestorClient
        {
            get
            {
                // Both this key and the next one must exist separately in each language. Removing
                // one leaves its property returning null, and the build does not report it.
                return ResourceManager.GetString("Soc_NumeroGestorClient", resourceCulture);
            }
        }
        internal static string Soc_NumeroGestorFournisseur
        {
            get
            {
                return ResourceManager.GetString("Soc_NumeroGestorFournisseur", resourceCulture);
            }
        }
        internal static string Soc_Port
        {
            get
            {
                return ResourceManager.GetString("Soc_Port", resourceCulture);
            }
        }
        internal static string Soc_ProchaineFacture
        {
            get
            {
                return ResourceManager.GetString("Soc_ProchaineFacture", resourceCulture);
            }
        }
        internal static string Soc_ProchaineFactureAide
        {
            get
            {
                return ResourceManager.GetString("Soc_ProchaineFactureAide", resourceCulture);
            }
        }
        internal static string Soc_RaisonSociale
        {
            get
            {
                return ResourceManager.GetString("Soc_RaisonSociale", resourceCulture);
            }
        }
        internal static string Soc_RetirerLogo
        {
            get
            {
                return ResourceManager.GetString("Soc_RetirerLogo", resourceCulture);
            }
        }
        internal static string Soc_Serie
        {
            get
            {
                return ResourceManager.GetString("Soc_Serie", resourceCulture);
            }
        }
        internal static string Soc_SerieA
        {
            get
            {
                // The keys in this run differ only by their last letter. A copy-paste slip in the
                // key string would return a neighbouring text, and neither the compiler nor the
                // resource manager would notice.
                return ResourceManager.GetString("Soc_SerieA", resourceCulture);
            }
        }
        internal static string Soc_SerieB
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieB", resourceCulture);
            }
        }
        internal static string Soc_SerieC
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieC", resourceCulture);
            }
        }
        internal static string Soc_SerieDernier
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieDernier", resourceCulture);
            }
        }
        internal static string Soc_SerieExportees
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieExportees", resourceCulture);
            }
        }
        internal static string Soc_SerieF
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieF", resourceCulture);
            }
        }
        internal static string Soc_SerieG
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieG", resourceCulture);
            }
        }
        internal static string Soc_SerieI
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieI", resourceCulture);
            }
        }
        internal static string Soc_SerieProchain
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieProchain", resourceCulture);
            }
        }
        internal static string Soc_SerieSansNumero
        {
            get
            {
                return ResourceManager.GetString("Soc_SerieSansNumero", resourceCulture);
            }
        }
        internal static string Soc_SeriesGestor
        {
            get
            {
                return ResourceManager.GetString("Soc_SeriesGestor", resourceCulture);
            }
        }
        internal static string Soc_SeriesGestorAide
        {
            get
            {
                return ResourceManager.GetString("Soc_SeriesGestorAide", resourceCulture);
            }
        }
        internal static string Soc_Smtp
        {
            get
            {
                return ResourceManager.GetString("Soc_Smtp", resourceCulture);
            }
        }
        internal static string Soc_SmtpAide
        {
            get
            {
                return ResourceManager.GetString("Soc_SmtpAide", resourceCulture);
            }
        }
        internal static string Soc_SmtpExemple
        {
            get
            {
                // Texts that are passed to string.Format must keep the same placeholders in every
                // translation. A translated value with an extra index throws a FormatException
                // only when that language is active.
                return ResourceManager.GetString("Soc_SmtpExemple", resourceCulture);
            }
        }
        internal static string Soc_SmtpManque
        {
            get
            {
                return ResourceManager.GetString("Soc_SmtpManque", resourceCulture);
            }
        }
        internal static string Soc_TestCorps
        {
            get
            {
                return ResourceManager.GetString("Soc_TestCorps", resourceCulture);
            }
        }
        internal static string Soc_TestEchec
        {
            get
            {
                return ResourceManager.GetString("Soc_TestEchec", resourceCulture);
            }
        }
        internal static string Soc_TestEnvoye
        {
            get
            {
                return ResourceManager.GetString("Soc_TestEnvoye", resourceCulture);
            }
        }
        internal static string Soc_TestObjet
        {
            get
            {
                return ResourceManager.GetString("Soc_TestObjet", resourceCulture);
            }
        }
        internal static string Soc_TraduireConditions
        {
            get
            {
                return ResourceManager.GetString("Soc_TraduireConditions", resourceCulture);
            }
        }
        /// <summary>
        /// This key uses the prefix "Societe_", unlike the "Soc_" entries above. Look it up under
        /// that exact spelling.
        /// </summary>
        internal static string Societe_LangueRecapitulatif
        {
            get
            {
                return ResourceManager.GetString("Societe_LangueRecapitulatif", resourceCulture);
            }
        }
        internal static string Suivi_Action
        {
            get
            {
                // Properties are static and read-only, so callers cannot override a text. Changing
                // a wording means editing the resource entry, not this file.
                return ResourceManager.GetString("Suivi_Action", resourceCulture);
            }
        }
        internal static string Suivi_Cloturee
        {
            get
            {
                return ResourceManager.GetString("Suivi_Cloturee", resourceCulture);
            }
        }
        internal static string Suivi_Destinataires
        {
            get
            {
                return ResourceManager.GetString("Suivi_Destinataires", resourceCulture);
            }
        }
        internal static string Suivi_ProchaineAction
        {
            get
            {
                return ResourceManager.GetString("Suivi_ProchaineAction", resourceCulture);
            }
        }
        internal static string Sup_Affaire
        {
            get
            {
                return ResourceManager.GetString("Sup_Affaire", resourceCulture);
            }
        }
        internal static string Sup_AffaireEtActions
        {
            get
            {
                // An entry used as a confirmation message must stay non-empty in every language. A
                // blank value makes the prompt appear with no question in it.
                return ResourceManager.GetString("Sup_AffaireEtActions", resourceCulture);
            }
        }
        internal static string Sup_Annule
        {
            get
            {
                return ResourceManager.GetString("Sup_Annule", resourceCulture);
            }
        }
        internal static string Sup_Bilan
        {
            get
            {
                // The properties are kept in ordinal key order. Inserting a new property elsewhere
                // does not change lookup, but keeping the order makes a missing or duplicated key
                // easier to spot.
                return ResourceManager.GetString("Sup_Bilan", resourceCulture);
            }
        }
        internal static string Sup_BudgetCorrection
        {
            get
            {
                return ResourceManager.GetString("Sup_BudgetCorrection", resourceCulture);
            }
        }
        internal static string Sup_BudgetInitial
        {
            get
            {
                return ResourceManager.GetString("Sup_BudgetInitial", resourceCulture);
            }
        }
        internal static string Sup_Bulletin
        {
            get
            {
                return ResourceManager.GetString("Sup_Bulletin", resourceCulture);
            }
        }
        internal static string Sup_Categorie
        {
            get
            {
                return ResourceManager.GetString("Sup_Categorie", resourceCulture);
            }
        }
        internal static string Sup_Chantier
        {
            get
            {
                return ResourceManager.GetString("Sup_Chantier", resourceCulture);
            }
        }
        internal static string Sup_ChantierBudget
        {
            get
            {
                return ResourceManager.GetString("Sup_ChantierBudget", resourceCulture);
            }
        }
        internal static string Sup_Commande
        {
            get
            {
                return ResourceManager.GetString("Sup_Commande", resourceCulture);
            }
        }
        internal static string Sup_CommandeFactures
        {
            get
            {
                return ResourceManager.GetString("Sup_CommandeFactures", resourceCulture);
            }
        }
        internal static string Sup_CompteCourant
        {
            get
            {
                return ResourceManager.GetString("Sup_CompteCourant", resourceCulture);
            }
        }
        internal static string Sup_Confirmer
        {
            get
            {
                return ResourceManager.GetString("Sup_Confirmer", resourceCulture);
            }
        }
        internal static string Sup_Contact
        {
            get
            {
                return ResourceManager.GetString("Sup_Contact", resourceCulture);
            }
        }
        internal static string Sup_CorpsMetier
        {
            get
            {
                return ResourceManager.GetString("Sup_CorpsMetier", resourceCulture);
            }
        }
        internal static string Sup_Definitive
        {
            get
            {
                return ResourceManager.GetString("Sup_Definitive", resourceCulture);
            }
        }
        internal static string Sup_DemandePrix
        {
            get
            {
                return ResourceManager.GetString("Sup_DemandePrix", resourceCulture);
            }
        }
        internal static string Sup_Devis
        {
            get
            {
                return ResourceManager.GetString("Sup_Devis", resourceCulture);
            }
        }
        internal static string Sup_Element
        {
            get
            {
                return ResourceManager.GetString("Sup_Element", resourceCulture);
            }
        }
        internal static string Sup_EnBase
        {
            get
            {
                return ResourceManager.GetString("Sup_EnBase", resourceCulture);
            }
        }
        internal static string Sup_FactureClient
        {
            get
            {
                return ResourceManager.GetString("Sup_FactureClient", resourceCulture);
            }
        }
        internal static string Sup_FactureFournisseur
        {
            get
            {
                return ResourceManager.GetString("Sup_FactureFournisseur", resourceCulture);
            }
        }
        internal static string Sup_Heures
        {
            get
            {
                return ResourceManager.GetString("Sup_Heures", resourceCulture);
            }
        }
        internal static string Sup_Impot
        {
            get
            {
                return ResourceManager.GetString("Sup_Impot", resourceCulture);
            }
        }
        internal static string Sup_Mouvement
        {
            get
            {
                return ResourceManager.GetString("Sup_Mouvement", resourceCulture);
            }
        }
        internal static string Sup_MouvementReglements
        {
            get
            {
                return ResourceManager.GetString("Sup_MouvementReglements", resourceCulture);
            }
        }
        internal static string Sup_MouvementReimport
        {
            get
            {
                return ResourceManager.GetString("Sup_MouvementReimport", resourceCulture);
            }
        }
        internal static string Sup_NonEffaces
        {
            get
            {
                return ResourceManager.GetString("Sup_NonEffaces", resourceCulture);
            }
        }
        internal static string Sup_Note
        {
            get
            {
                return ResourceManager.GetString("Sup_Note", resourceCulture);
            }
        }
        internal static string Sup_Origine
        {
            get
            {
                return ResourceManager.GetString("Sup_Origine", resourceCulture);
            }
        }
        internal static string Sup_Planning
        {
            get
            {
                return ResourceManager.GetString("Sup_Planning", resourceCulture);
            }
        }
        internal static string Sup_Prefixe
        {
            get
            {
                return ResourceManager.GetString("Sup_Prefixe", resourceCulture);
            }
        }
        internal static string Sup_Prospect
        {
            get
            {
                return ResourceManager.GetString("Sup_Prospect", resourceCulture);
            }
        }
        internal static string Sup_ProspectEtActions
        {
            get
            {
                return ResourceManager.GetString("Sup_ProspectEtActions", resourceCulture);
            }
        }
        internal static string Sup_Reglement
        {
            get
            {
                return ResourceManager.GetString("Sup_Reglement", resourceCulture);
            }
        }
        internal static string Sup_Responsable
        {
            get
            {
                return ResourceManager.GetString("Sup_Responsable", resourceCulture);
            }
        }
        internal static string Sup_Salarie
        {
            get
            {
                return ResourceManager.GetString("Sup_Salarie", resourceCulture);
            }
        }
        internal static string Sup_Scenario
        {
            get
            {
                return ResourceManager.GetString("Sup_Scenario", resourceCulture);
            }
        }
        internal static string Sup_Tiers
        {
            get
            {
                return ResourceManager.GetString("Sup_Tiers", resourceCulture);
            }
        }
        internal static string Sup_Unite
        {
            get
            {
                return ResourceManager.GetString("Sup_Unite", resourceCulture);
            }
        }
        internal static string Tab_Charges
        {
            get
            {
                return ResourceManager.GetString("Tab_Charges", resourceCulture);
            }
        }
        internal static string Tab_Cotisations
        {
            get
            {
                return ResourceManager.GetString("Tab_Cotisations", resourceCulture);
            }
        }
        internal static string Tab_HT
        {
            get
            {
                // Short column headers such as this one are shown in narrow grids. A longer
                // translation is not truncated here, so layout has to allow for the widest
                // language.
                return ResourceManager.GetString("Tab_HT", resourceCulture);
            }
        }
        internal static string Tab_Irpf
        {
            get
            {
                return ResourceManager.GetString("Tab_Irpf", resourceCulture);
            }
        }
        internal static string Tab_Note
        {
            get
            {
                return ResourceManager.GetString("Tab_Note", resourceCulture);
            }
        }
        internal static string Tab_TTC
        {
            get
            {
                return ResourceManager.GetString("Tab_TTC", resourceCulture);
            }
        }
        internal static string TdB_AEncaisser
        {
            get
            {
                return ResourceManager.GetString("TdB_AEncaisser", resourceCulture);
            }
        }
        internal static string TdB_Aide
        {
            get
            {
                // An entry holding a long help text may contain line breaks. GetString returns
                // them unchanged, and the control decides how they wrap.
                return ResourceManager.GetString("TdB_Aide", resourceCulture);
            }
        }
        internal static string TdB_AnneeDerniere
        {
            get
            {
                return ResourceManager.GetString("TdB_AnneeDerniere", resourceCulture);
            }
        }
        internal static string TdB_APayer
        {
            get
            {
                return ResourceManager.GetString("TdB_APayer", resourceCulture);
            }
        }
        internal static string TdB_CaMois
        {
            get
            {
                return ResourceManager.GetString("TdB_CaMois", resourceCulture);
            }
        }
        internal static string TdB_Depense
        {
            get
            {
                return ResourceManager.GetString("TdB_Depense", resourceCulture);
            }
        }
        internal static string TdB_Devis
        {
            get
            {
                return ResourceManager.GetString("TdB_Devis", resourceCulture);
            }
        }
        internal static string TdB_DevisARelancer
        {
            get
            {
                return ResourceManager.GetString("TdB_DevisARelancer", resourceCulture);
            }
        }
        internal static string TdB_EnRetard
        {
            get
            {
                return ResourceManager.GetString("TdB_EnRetard", resourceCulture);
            }
        }
        internal static string TdB_FactureHT
        {
            get
            {
                return ResourceManager.GetString("TdB_FactureHT", resourceCulture);
            }
        }
        internal static string TdB_Factures
        {
            get
            {
                return ResourceManager.GetString("TdB_Factures", resourceCulture);
            }
        }
        internal static string TdB_Heures
        {
            get
            {
                return ResourceManager.GetString("TdB_Heures", resourceCulture);
            }
        }
        internal static string TdB_Imprimer
        {
            get
            {
                return ResourceManager.GetString("TdB_Imprimer", resourceCulture);
            }
        }
        internal static string TdB_Indicateur
        {
            get
            {
                return ResourceManager.GetString("TdB_Indicateur", resourceCulture);
            }
        }
        internal static string TdB_Marge
        {
            get
            {
                return ResourceManager.GetString("TdB_Marge", resourceCulture);
            }
        }
        internal static string TdB_MargeFinale
        {
            get
            {
                // This key sits next to the planned-margin one just below it. Mixing the two keys
                // would swap the labels with no error raised.
                return ResourceManager.GetString("TdB_MargeFinale", resourceCulture);
            }
        }
        internal static string TdB_MargePrevue
        {
            get
            {
                return ResourceManager.GetString("TdB_MargePrevue", resourceCulture);
            }
        }
        internal static string TdB_MargesChantiers
        {
            get
            {
                return ResourceManager.GetString("TdB_MargesChantiers", resourceCulture);
            }
        }
        internal static string TdB_Mouvements
        {
            get
            {
                return ResourceManager.GetString("TdB_Mouvements", resourceCulture);
            }
        }
        internal static string TdB_NonRapproches
        {
            get
            {
                return ResourceManager.GetString("TdB_NonRapproches", resourceCulture);
            }
        }
        internal static string TdB_Prevu
        {
            get
            {
                return ResourceManager.GetString("TdB_Prevu", resourceCulture);
            }
        }
        internal static string TdB_RetourChantiers
        {
            get
            {
                return ResourceManager.GetString("TdB_RetourChantiers", resourceCulture);
            }
        }
        internal static string Tiers_AideCommandesAVoir
        {
            get
            {
                return ResourceManager.GetString("Tiers_AideCommandesAVoir", resourceCulture);
            }
        }
        internal static string Tiers_AideDoublon
        {
            get
            {
                return ResourceManager.GetString("Tiers_AideDoublon", resourceCulture);
            }
        }
        internal static string Tiers_AideFactures
        {
            get
            {
                return ResourceManager.GetString("Tiers_AideFactures", resourceCulture);
            }
        }
        internal static string Tiers_AideReclamations
        {
            get
            {
                return ResourceManager.GetString("Tiers_AideReclamations", resourceCulture);
            }
        }
        internal static string Tiers_AucuneCategorie
        {
            get
            {
                return ResourceManager.GetString("Tiers_AucuneCategorie", resourceCulture);
            }
        }
        internal static string Tiers_CategorieDefaut
        {
            get
            {
                return ResourceManager.GetString("Tiers_CategorieDefaut", resourceCulture);
            }
        }
        internal static string Tiers_ChantiersCompte
        {
            get
            {
                return ResourceManager.GetString("Tiers_ChantiersCompte", resourceCulture);
            }
        }
        internal static string Tiers_CommandeHT
        {
            get
            {
                return ResourceManager.GetString("Tiers_CommandeHT", resourceCulture);
            }
        }
        internal static string Tiers_DatePaiement
        {
            get
            {
                return ResourceManager.GetString("Tiers_DatePaiement", resourceCulture);
            }
        }
        internal static string Tiers_Ecart
        {
            get
            {
                return ResourceManager.GetString("Tiers_Ecart", resourceCulture);
            }
        }
        internal static string Tiers_EffacerLibellesAppris
        {
            get
            {
                return ResourceManager.GetString("Tiers_EffacerLibellesAppris", resourceCulture);
            }
        }
        internal static string Tiers_EffacerLibellesApprisAide
        {
            get
            {
                return ResourceManager.GetString("Tiers_EffacerLibellesApprisAide", resourceCulture);
            }
        }
        internal static string Tiers_FicheCompleteAide
        {
            get
            {
                return ResourceManager.GetString("Tiers_FicheCompleteAide", resourceCulture);
            }
        }
        internal static string Tiers_LibelleBancaire
        {
            get
            {
                return ResourceManager.GetString("Tiers_LibelleBancaire", resourceCulture);
            }
        }
        internal static string Tiers_LibellesAppris
        {
            get
            {
                return ResourceManager.GetString("Tiers_LibellesAppris", resourceCulture);
            }
        }
        internal static string Tiers_LibellesApprisAide
        {
            get
            {
                return ResourceManager.GetString("Tiers_LibellesApprisAide", resourceCulture);
            }
        }
        internal static string Tiers_NomContact
        {
            get
            {
                return ResourceManager.GetString("Tiers_NomContact", resourceCulture);
            }
        }
        /// <summary>
        /// The value comes back as stored. Any choice based on the selected tab has to be made by
        /// the caller after reading it.
        /// </summary>
        internal static string Tiers_NouveauSelonOnglet
        {
            get
            {
                return ResourceManager.GetString("Tiers_NouveauSelonOnglet", resourceCulture);
            }
        }
        internal static string Tiers_NumeroFiscal
        {
            get
            {
                return ResourceManager.GetString("Tiers_NumeroFiscal", resourceCulture);
            }
        }
        internal static string Tiers_Potentiel
        {
            get
            {
                return ResourceManager.GetString("Tiers_Potentiel", resourceCulture);
            }
        }
        internal static string Tiers_PotentielAide
        {
            get
            {
                return ResourceManager.GetString("Tiers_PotentielAide", resourceCulture);
            }
        }
        internal static string Tiers_ReprendreProspect
        {
            get
            {
                return ResourceManager.GetString("Tiers_ReprendreProspect", resourceCulture);
            }
        }
        internal static string Tiers_ResteDu
        {
            get
            {
                return ResourceManager.GetString("Tiers_ResteDu", resourceCulture);
            }
        }
        internal static string Tiers_VoirPotentiels
        {
            get
            {
                return ResourceManager.GetString("Tiers_VoirPotentiels", resourceCulture);
            }
        }
        internal static string Tit_Absence
        {
            get
            {
                return ResourceManager.GetString("Tit_Absence", resourceCulture);
            }
        }
        internal static string Tit_Accepter
        {
            get
            {
                return ResourceManager.GetString("Tit_Accepter", resourceCulture);
            }
        }
        internal static string Tit_Bulletin
        {
            get
            {
                return ResourceManager.GetString("Tit_Bulletin", resourceCulture);
            }
        }
        internal static string Tit_BulletinsErreur
        {
            get
            {
                return ResourceManager.GetString("Tit_BulletinsErreur", resourceCulture);
            }
        }
        internal static string Tit_Categorie
        {
            get
            {
                return ResourceManager.GetString("Tit_Categorie", resourceCulture);
            }
        }
        internal static string Tit_Categories
        {
            get
            {
                return ResourceManager.GetString("Tit_Categories", resourceCulture);
            }
        }
        internal static string Tit_ChantierD
        {
            get
            {
                // Titles ending in "D" or "Filtre" are separate entries from the plain title. Each
                // one needs its own translation even when the words overlap.
                return ResourceManager.GetString("Tit_ChantierD", resourceCulture);
            }
        }
        internal static string Tit_ChantierFiltre
        {
            get
            {
                return ResourceManager.GetString("Tit_ChantierFiltre", resourceCulture);
            }
        }
        internal static string Tit_Chantiers
        {
            get
            {
                return ResourceManager.GetString("Tit_Chantiers", resourceCulture);
            }
        }
        internal static string Tit_ChantierSelect
        {
            get
            {
                return ResourceManager.GetString("Tit_ChantierSelect", resourceCulture);
            }
        }
        internal static string Tit_CommandesFournisseurs
        {
            get
            {
                return ResourceManager.GetString("Tit_CommandesFournisseurs", resourceCulture);
            }
        }
        internal static string Tit_CompteCourant
        {
            get
            {
                return ResourceManager.GetString("Tit_CompteCourant", resourceCulture);
            }
        }
        internal static string Tit_CorpsMetier
        {
            get
            {
                return ResourceManager.GetString("Tit_CorpsMetier", resourceCulture);
            }
        }
        internal static string Tit_CorpsMetiers
        {
            get
            {
                return ResourceManager.GetString("Tit_CorpsMetiers", resourceCulture);
            }
        }
        internal static string Tit_DemandePrix
        {
            get
            {
                return ResourceManager.GetString("Tit_DemandePrix", resourceCulture);
            }
        }
        internal static string Tit_DevisClients
        {
            get
            {
                return ResourceManager.GetString("Tit_DevisClients", resourceCulture);
            }
        }
        internal static string Tit_DevisProspects
        {
            get
            {
                return ResourceManager.GetString("Tit_DevisProspects", resourceCulture);
            }
        }
        internal static string Tit_FacturesAReclamer
        {
            get
            {
                return ResourceManager.GetString("Tit_FacturesAReclamer", resourceCulture);
            }
        }
        internal static string Tit_FacturesFournisseurs
        {
            get
            {
                return ResourceManager.GetString("Tit_FacturesFournisseurs", resourceCulture);
            }
        }
        internal static string Tit_Frais
        {
            get
            {
                return ResourceManager.GetString("Tit_Frais", resourceCulture);
            }
        }
        internal static string Tit_FraisFiche
        {
            get
            {
                return ResourceManager.GetString("Tit_FraisFiche", resourceCulture);
            }
        }
        internal static string Tit_Impot
        {
            get
            {
                return ResourceManager.GetString("Tit_Impot", resourceCulture);
            }
        }
        internal static string Tit_Impots
        {
            get
            {
                return ResourceManager.GetString("Tit_Impots", resourceCulture);
            }
        }
        internal static string Tit_LigneCompteCourant
        {
            get
            {
                return ResourceManager.GetString("Tit_LigneCompteCourant", resourceCulture);
            }
        }
        internal static string Tit_MesActions
        {
            get
            {
                return ResourceManager.GetString("Tit_MesActions", resourceCulture);
            }
        }
        internal static string Tit_Origine
        {
            get
            {
                return ResourceManager.GetString("Tit_Origine", resourceCulture);
            }
        }
        internal static string Tit_Origines
        {
            get
            {
                return ResourceManager.GetString("Tit_Origines", resourceCulture);
            }
        }
        internal static string Tit_PaiementsSalaire
        {
            get
            {
                return ResourceManager.GetString("Tit_PaiementsSalaire", resourceCulture);
            }
        }
        internal static string Tit_Prospect
        {
            get
            {
                return ResourceManager.GetString("Tit_Prospect", resourceCulture);
            }
        }
        internal static string Tit_ProspectD
        {
            get
            {
                return ResourceManager.GetString("Tit_ProspectD", resourceCulture);
            }
        }
        internal static string Tit_ProspectFiltre
        {
            get
            {
                return ResourceManager.GetString("Tit_ProspectFiltre", resourceCulture);
            }
        }
        internal static string Tit_Prospects
        {
            get
            {
                return ResourceManager.GetString("Tit_Prospects", resourceCulture);
            }
        }
        internal static string Tit_ProspectSelect
        {
            get
            {
                return ResourceManager.GetString("Tit_ProspectSelect", resourceCulture);
            }
        }
        internal static string Tit_Responsable
        {
            get
            {
                return ResourceManager.GetString("Tit_Responsable", resourceCulture);
            }
        }
        internal static string Tit_Responsables
        {
            get
            {
                return ResourceManager.GetString("Tit_Responsables", resourceCulture);
            }
        }
        internal static string Tit_Salarie
        {
            get
            {
                return ResourceManager.GetString("Tit_Salarie", resourceCulture);
            }
        }
        internal static string Tit_SalarieD
        {
            get
            {
                return ResourceManager.GetString("Tit_SalarieD", resourceCulture);
            }
        }
        internal static string Tit_SalarieFiltre
        {
            get
            {
                return ResourceManager.GetString("Tit_SalarieFiltre", resourceCulture);
            }
        }
        internal static string Tit_SalarieSelect
        {
            get
            {
                return ResourceManager.GetString("Tit_SalarieSelect", resourceCulture);
            }
        }
        internal static string Tit_Scenario
        {
            get
            {
                return ResourceManager.GetString("Tit_Scenario", resourceCulture);
            }
        }
        internal static string Tit_Scenarios
        {
            get
            {
                return ResourceManager.GetString("Tit_Scenarios", resourceCulture);
            }
        }
        internal static string Tit_Signer
        {
            get
            {
                return ResourceManager.GetString("Tit_Signer", resourceCulture);
            }
        }
        internal static string Tit_Societe
        {
            get
            {
                return ResourceManager.GetString("Tit_Societe", resourceCulture);
            }
        }
        internal static string Tit_TitreReclamations
        {
            get
            {
                return ResourceManager.GetString("Tit_TitreReclamations", resourceCulture);
            }
        }
        internal static string Tit_Unite
        {
            get
            {
                return ResourceManager.GetString("Tit_Unite", resourceCulture);
            }
        }
        internal static string Tit_Unites
        {
            get
            {
                return ResourceManager.GetString("Tit_Unites", resourceCulture);
            }
        }
        internal static string Tout_Debut
        {
            get
            {
                return ResourceManager.GetString("Tout_Debut", resourceCulture);
            }
        }
        internal static string Tout_PaquetRefuse
        {
            get
            {
                return ResourceManager.GetString("Tout_PaquetRefuse", resourceCulture);
            }
        }
        internal static string Tout_Rapprochement
        {
            get
            {
                return ResourceManager.GetString("Tout_Rapprochement", resourceCulture);
            }
        }
        internal static string Tout_Rapproches
        {
            get
            {
                return ResourceManager.GetString("Tout_Rapproches", resourceCulture);
            }
        }
        internal static string Tout_Releves
        {
            get
            {
                return ResourceManager.GetString("Tout_Releves", resourceCulture);
            }
        }
        internal static string Tout_TitreBulletins
        {
            get
            {
                return ResourceManager.GetString("Tout_TitreBulletins", resourceCulture);
            }
        }
        internal static string Tout_TitreDepenses
        {
            get
            {
                return ResourceManager.GetString("Tout_TitreDepenses", resourceCulture);
            }
        }
        internal static string Tout_TitreRapprochement
        {
            get
            {
                return ResourceManager.GetString("Tout_TitreRapprochement", resourceCulture);
            }
        }
        internal static string Tout_TitreReleves
        {
            get
            {
                return ResourceManager.GetString("Tout_TitreReleves", resourceCulture);
            }
        }
        internal static string Tout_Tri
        {
            get
            {
                return ResourceManager.GetString("Tout_Tri", resourceCulture);
            }
        }
        internal static string Trad_CleRefusee
        {
            get
            {
                // Error texts for the translation service are read at the moment the failure is
                // reported. If the key is missing, the user sees an empty message instead of the
                // reason.
                return ResourceManager.GetString("Trad_CleRefusee", resourceCulture);
            }
        }
        internal static string Trad_Echec
        {
            get
            {
                return ResourceManager.GetString("Trad_Echec", resourceCulture);
            }
        }
        internal static string Trad_EchecSimple
        {
            get
            {
                return ResourceManager.GetString("Trad_EchecSimple", resourceCulture);
            }
        }
        internal static string Trad_EnCours
        {
            get
            {
                return ResourceManager.GetString("Trad_EnCours", resourceCulture);
            }
        }
        internal static string Trad_Erreur
        {
            get
            {
                return ResourceManager.GetString("Trad_Erreur", resourceCulture);
            }
        }
        internal static string Trad_MemeLangue
        {
            get
            {
                // This text is only a message. Whether the source and target languages match is
                // decided by the caller, not by this lookup.
                return ResourceManager.GetString("Trad_MemeLangue", resourceCulture);
            }
        }
        internal static string Trad_Quota
        {
            get
            {
                // If the message includes a placeholder for a count or a limit, the caller must
                // pass the same number of arguments in every language.
                return ResourceManager.GetString("Trad_Quota", resourceCulture);
            }
        }
        internal static string Trad_SansCle
        {
            get
            {
                return ResourceManager.GetString("Trad_SansCle", resourceCulture);
            }
        }
        internal static string Trad_Texte
        {
            get
            {
                return ResourceManager.GetString("Trad_Texte", resourceCulture);
            }
        }
        internal static string Trad_TexteSaisi
        {
            get
            {
                return ResourceManager.GetString("Trad_TexteSaisi", resourceCulture);
            }
        }
        internal static string Trad_Traduction
        {
            get
            {
                return ResourceManager.GetString("Trad_Traduction", resourceCulture);
            }
        }
        internal static string Tre_AucunReleve
        {
            get
            {
                return ResourceManager.GetString("Tre_AucunReleve", resourceCulture);
            }
        }
        internal static string Tre_ChoisirCase
        {
            get
            {
                return ResourceManager.GetString("Tre_ChoisirCase", resourceCulture);
            }
        }
        internal static string Tre_DatesARenseigner
        {
            get
            {
                return ResourceManager.GetString("Tre_DatesARenseigner", resourceCulture);
            }
        }
        internal static string Tre_DateSolde
        {
            get
            {
                return ResourceManager.GetString("Tre_DateSolde", resourceCulture);
            }
        }
        internal static string Tre_EnRetard
        {
            get
            {
                return ResourceManager.GetString("Tre_EnRetard", resourceCulture);
            }
        }
        internal static string Tre_FactureSocialeReglee
        {
            get
            {
                return ResourceManager.GetString("Tre_FactureSocialeReglee", resourceCulture);
            }
        }
        internal static string Tre_MoisSeulement
        {
            get
            {
                // Placeholders in these forecast remarks are positional. A translation may reorder
                // them, for example "{1} … {0}", but must not drop an index the caller fills.
                return ResourceManager.GetString("Tre_MoisSeulement", resourceCulture);
            }
        }
        internal static string Tre_NoterSolde
        {
            get
            {
                return ResourceManager.GetString("Tre_NoterSolde", resourceCulture);
            }
        }
        internal static string Tre_ObjetIrpf
        {
            get
            {
                return ResourceManager.GetString("Tre_ObjetIrpf", resourceCulture);
            }
        }
        internal static string Tre_ObjetSs
        {
            get
            {
                return ResourceManager.GetString("Tre_ObjetSs", resourceCulture);
            }
        }
        internal static string Tre_PayeNonRapproche
        {
            get
            {
                return ResourceManager.GetString("Tre_PayeNonRapproche", resourceCulture);
            }
        }
        internal static string Tre_Pdf
        {
            get
            {
                return ResourceManager.GetString("Tre_Pdf", resourceCulture);
            }
        }
        internal static string Tre_PointBas
        {
            get
            {
                return ResourceManager.GetString("Tre_PointBas", resourceCulture);
            }
        }
        internal static string Tre_PointBasReel
        {
            get
            {
                return ResourceManager.GetString("Tre_PointBasReel", resourceCulture);
            }
        }
        internal static string Tre_PointBasSimule
        {
            get
            {
                return ResourceManager.GetString("Tre_PointBasSimule", resourceCulture);
            }
        }
        internal static string Tre_Pondere
        {
            get
            {
                return ResourceManager.GetString("Tre_Pondere", resourceCulture);
            }
        }
        internal static string Tre_Prevue
        {
            get
            {
                return ResourceManager.GetString("Tre_Prevue", resourceCulture);
            }
        }
        internal static string Tre_RAchatsChantiers
        {
            get
            {
                // The entries starting "Tre_R" form one group. Adding a line to that group means
                // adding a key here and in each language, or the new line reads null.
                return ResourceManager.GetString("Tre_RAchatsChantiers", resourceCulture);
            }
        }
        internal static string Tre_RChargesRecurrentes
        {
            get
            {
                return ResourceManager.GetString("Tre_RChargesRecurrentes", resourceCulture);
            }
        }
        internal static string Tre_RCommandesEnCours
        {
            get
            {
                return ResourceManager.GetString("Tre_RCommandesEnCours", resourceCulture);
            }
        }
        internal static string Tre_RDevisAcceptes
        {
            get
            {
                return ResourceManager.GetString("Tre_RDevisAcceptes", resourceCulture);
            }
        }
        internal static string Tre_RDevisEnCours
        {
            get
            {
                return ResourceManager.GetString("Tre_RDevisEnCours", resourceCulture);
            }
        }
        internal static string Tre_RecurrentSansFacture
        {
            get
            {
                return ResourceManager.GetString("Tre_RecurrentSansFacture", resourceCulture);
            }
        }
        internal static string Tre_ReleveAncien
        {
            get
            {
                return ResourceManager.GetString("Tre_ReleveAncien", resourceCulture);
            }
        }
        internal static string Tre_Remarque
        {
            get
            {
                return ResourceManager.GetString("Tre_Remarque", resourceCulture);
            }
        }
        internal static string Tre_RFacturesClients
        {
            get
            {
                return ResourceManager.GetString("Tre_RFacturesClients", resourceCulture);
            }
        }
        internal static string Tre_RFacturesFournisseurs
        {
            get
            {
                return ResourceManager.GetString("Tre_RFacturesFournisseurs", resourceCulture);
            }
        }
        internal static string Tre_RHypotheses
        {
            get
            {
                return ResourceManager.GetString("Tre_RHypotheses", resourceCulture);
            }
        }
        internal static string Tre_RImpots
        {
            get
            {
                return ResourceManager.GetString("Tre_RImpots", resourceCulture);
            }
        }
        internal static string Tre_RIrpf
        {
            get
            {
                // The last entry follows the same rule as all the others. Its key string and
                // property name must match, and every language needs the entry for the text to
                // appear translated.
                return ResourceManager.GetString("Tre_RIrpf", resourceCulture);
            }
        }
    }
}
