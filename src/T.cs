/*
 * Exposes localized text as read-only static string properties. Each property looks up its own key
 * with ResourceManager.GetString, using the culture held in resourceCulture. No getter stores its
 * result, so every read repeats the lookup with whatever resourceCulture holds at that moment. The
 * properties share only ResourceManager and resourceCulture, and they read nothing from one
 * another, so they can be used in any order. Each key literal equals its property name, and the
 * entries appear in alphabetical order of key, ignoring case.
 */
namespace DalsaLix {
    internal partial class T {
        
        /// <summary>
        /// Bud_Journal begins the Bud_ entries. The getter takes no input and has no backing field.
        /// It asks ResourceManager for the entry named "Bud_Journal" in the culture held by
        /// resourceCulture, so the text a caller gets is decided at the moment of the read, not
        /// when the class is first touched.
        /// </summary>
        internal static string Bud_Journal {
            get {
                // The lookup uses this literal, not the property name, and it must match the
                // resource entry name exactly. Renaming the property does not affect the lookup.
                // Changing the literal without renaming the entry leaves GetString with nothing to
                // find, and it returns null rather than throwing.
                return ResourceManager.GetString("Bud_Journal", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with every getter here, a missing entry reaches the caller as null. Where that shows
        /// up depends on the caller. Concatenating null with + leaves the other operand unchanged,
        /// so the text silently disappears. Passing null as the format string to string.Format
        /// throws ArgumentNullException at the call site, not in this getter.
        /// </summary>
        internal static string Bud_MontantTTC {
            get {
                // GetString(name, culture) throws InvalidOperationException when an entry of this
                // name exists but holds a non-string object. The key must therefore map to a text
                // entry, not an image or another object type.
                return ResourceManager.GetString("Bud_MontantTTC", resourceCulture);
            }
        }
        
        /// <summary>
        /// When resourceCulture is null, GetString falls back to the calling thread's
        /// CurrentUICulture. In that case two threads with different UI cultures can read different
        /// text from this same property at the same time.
        /// </summary>
        internal static string Bud_Nature {
            get {
                return ResourceManager.GetString("Bud_Nature", resourceCulture);
            }
        }
        
        /// <summary>
        /// There is no setter here or anywhere else in this class. Changing what Bud_Postes returns
        /// means editing the resource entry for each culture, not this code.
        /// </summary>
        internal static string Bud_Postes {
            get {
                return ResourceManager.GetString("Bud_Postes", resourceCulture);
            }
        }
        
        /// <summary>
        /// Bud_Raison and the Bud_RaisonExemple entry below are two separate keys, each with its
        /// own lookup. Fallback is worked out for each key on its own, so one culture can supply
        /// translated text for one of them while the other falls back to neutral text.
        /// </summary>
        internal static string Bud_Raison {
            get {
                return ResourceManager.GetString("Bud_Raison", resourceCulture);
            }
        }
        
        internal static string Bud_RaisonExemple {
            get {
                // Fallback walks from the requested culture to its parents. For example, if
                // resourceCulture is fr-BE and only an fr entry exists for this key, the fr text
                // is returned. If neither exists, the neutral resources supply it. If no neutral
                // resources can be found at all, GetString throws MissingManifestResourceException
                // instead of returning null.
                return ResourceManager.GetString("Bud_RaisonExemple", resourceCulture);
            }
        }
        
        /// <summary>
        /// Bul_AnalyserRemplir opens the Bul_ entries, which continue through Bul_SupprimerPoints.
        /// Like every member of this class, this getter depends on no other getter, so the entries
        /// can be read any number of times and in any order.
        /// </summary>
        internal static string Bul_AnalyserRemplir {
            get {
                return ResourceManager.GetString("Bul_AnalyserRemplir", resourceCulture);
            }
        }
        
        /// <summary>
        /// Bul_Brut and the Bul_SalaireBrut entry further down are distinct keys. Nothing here
        /// keeps their texts consistent, so a wording change in one entry does not carry over to
        /// the other.
        /// </summary>
        internal static string Bul_Brut {
            get {
                return ResourceManager.GetString("Bul_Brut", resourceCulture);
            }
        }
        
        internal static string Bul_ChargesPatronales {
            get {
                return ResourceManager.GetString("Bul_ChargesPatronales", resourceCulture);
            }
        }
        
        internal static string Bul_Compte {
            get {
                return ResourceManager.GetString("Bul_Compte", resourceCulture);
            }
        }
        
        internal static string Bul_Controle {
            get {
                return ResourceManager.GetString("Bul_Controle", resourceCulture);
            }
        }
        
        internal static string Bul_ControleHeures {
            get {
                return ResourceManager.GetString("Bul_ControleHeures", resourceCulture);
            }
        }
        
        internal static string Bul_CotisationsSalariales {
            get {
                return ResourceManager.GetString("Bul_CotisationsSalariales", resourceCulture);
            }
        }
        
        /// <summary>
        /// Bul_CoutTotal and the Bul_CoutTotalMontant entry that follows are looked up
        /// independently. The getter does not build the second from the first, so each must be
        /// maintained in every culture's resources on its own.
        /// </summary>
        internal static string Bul_CoutTotal {
            get {
                return ResourceManager.GetString("Bul_CoutTotal", resourceCulture);
            }
        }
        
        internal static string Bul_CoutTotalMontant {
            get {
                return ResourceManager.GetString("Bul_CoutTotalMontant", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the stored entry as is. It does no trimming, escaping or substitution
        /// of placeholders, so any formatting applied to the text happens in the code that reads
        /// the property.
        /// </summary>
        internal static string Bul_DejaPaye {
            get {
                return ResourceManager.GetString("Bul_DejaPaye", resourceCulture);
            }
        }
        
        internal static string Bul_DoubleClic {
            get {
                return ResourceManager.GetString("Bul_DoubleClic", resourceCulture);
            }
        }
        
        internal static string Bul_ErreursAide {
            get {
                return ResourceManager.GetString("Bul_ErreursAide", resourceCulture);
            }
        }
        
        internal static string Bul_Imprimer {
            get {
                return ResourceManager.GetString("Bul_Imprimer", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter only returns text and attaches no behaviour to it. Changing this entry alters
        /// what callers receive and nothing else in this class.
        /// </summary>
        internal static string Bul_ImprimerRaccourci {
            get {
                return ResourceManager.GetString("Bul_ImprimerRaccourci", resourceCulture);
            }
        }
        
        /// <summary>
        /// Bul_NetAPayerChamp and the Bul_NetMontant entry below are separate lookups. A caller
        /// that needs both gets two independent results, and each may come from a different
        /// fallback culture.
        /// </summary>
        internal static string Bul_NetAPayerChamp {
            get {
                return ResourceManager.GetString("Bul_NetAPayerChamp", resourceCulture);
            }
        }
        
        internal static string Bul_NetMontant {
            get {
                return ResourceManager.GetString("Bul_NetMontant", resourceCulture);
            }
        }
        
        internal static string Bul_NouveauPaiement {
            get {
                return ResourceManager.GetString("Bul_NouveauPaiement", resourceCulture);
            }
        }
        
        /// <summary>
        /// Bul_NouveauPdfAide, Bul_PdfAide and Bul_PdfAideWindows all resolve in exactly the same
        /// way through ResourceManager.
        /// </summary>
        internal static string Bul_NouveauPdfAide {
            get {
                return ResourceManager.GetString("Bul_NouveauPdfAide", resourceCulture);
            }
        }
        
        internal static string Bul_Onglet {
            get {
                return ResourceManager.GetString("Bul_Onglet", resourceCulture);
            }
        }
        
        internal static string Bul_PagaExtra {
            get {
                return ResourceManager.GetString("Bul_PagaExtra", resourceCulture);
            }
        }
        
        internal static string Bul_PdfAide {
            get {
                return ResourceManager.GetString("Bul_PdfAide", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter does not check the running platform or any other condition. It returns its
        /// entry unconditionally, so deciding whether to show this text or Bul_PdfAide is left to
        /// the code that reads them.
        /// </summary>
        internal static string Bul_PdfAideWindows {
            get {
                return ResourceManager.GetString("Bul_PdfAideWindows", resourceCulture);
            }
        }
        
        /// <summary>
        /// Repeated reads do not reload resource files. ResourceManager keeps the resource sets it
        /// has loaded for each culture, so calling this getter often costs a dictionary-style
        /// lookup rather than file access.
        /// </summary>
        internal static string Bul_PeriodeMois {
            get {
                return ResourceManager.GetString("Bul_PeriodeMois", resourceCulture);
            }
        }
        
        internal static string Bul_Reste {
            get {
                return ResourceManager.GetString("Bul_Reste", resourceCulture);
            }
        }
        
        internal static string Bul_RetenueIrpf {
            get {
                return ResourceManager.GetString("Bul_RetenueIrpf", resourceCulture);
            }
        }
        
        internal static string Bul_SalaireBrut {
            get {
                return ResourceManager.GetString("Bul_SalaireBrut", resourceCulture);
            }
        }
        
        internal static string Bul_SalarieProposeAide {
            get {
                return ResourceManager.GetString("Bul_SalarieProposeAide", resourceCulture);
            }
        }
        
        internal static string Bul_SupprimerPoints {
            get {
                return ResourceManager.GetString("Bul_SupprimerPoints", resourceCulture);
            }
        }
        
        /// <summary>
        /// BVM_ChoisirFournisseur opens the BVM_ entries. Because the ordering ignores case, BVM_
        /// sorts after Bul_: comparing the second letters, "v" comes after "u".
        /// </summary>
        internal static string BVM_ChoisirFournisseur {
            get {
                return ResourceManager.GetString("BVM_ChoisirFournisseur", resourceCulture);
            }
        }
        
        internal static string BVM_CompteCourant {
            get {
                return ResourceManager.GetString("BVM_CompteCourant", resourceCulture);
            }
        }
        
        internal static string BVM_Confirmer {
            get {
                return ResourceManager.GetString("BVM_Confirmer", resourceCulture);
            }
        }
        
        /// <summary>
        /// BVM_Doublon has no ties to the entries around it. The getter returns text only and
        /// performs no duplicate check of any kind.
        /// </summary>
        internal static string BVM_Doublon {
            get {
                return ResourceManager.GetString("BVM_Doublon", resourceCulture);
            }
        }
        
        internal static string BVM_Ecart {
            get {
                return ResourceManager.GetString("BVM_Ecart", resourceCulture);
            }
        }
        
        internal static string BVM_Frais {
            get {
                return ResourceManager.GetString("BVM_Frais", resourceCulture);
            }
        }
        
        internal static string BVM_Impot {
            get {
                return ResourceManager.GetString("BVM_Impot", resourceCulture);
            }
        }
        
        internal static string BVM_ImprimeTitre {
            get {
                return ResourceManager.GetString("BVM_ImprimeTitre", resourceCulture);
            }
        }
        
        internal static string BVM_Lecture {
            get {
                return ResourceManager.GetString("BVM_Lecture", resourceCulture);
            }
        }
        
        internal static string BVM_Liquidations {
            get {
                return ResourceManager.GetString("BVM_Liquidations", resourceCulture);
            }
        }
        
        /// <summary>
        /// BVM_LuOk and the BVM_LuProbleme entry that follows are separate texts. Neither getter
        /// inspects any result or state, so choosing which one to show happens wherever they are
        /// read.
        /// </summary>
        internal static string BVM_LuOk {
            get {
                return ResourceManager.GetString("BVM_LuOk", resourceCulture);
            }
        }
        
        internal static string BVM_LuProbleme {
            get {
                return ResourceManager.GetString("BVM_LuProbleme", resourceCulture);
            }
        }
        
        internal static string BVM_MontantPreleve {
            get {
                return ResourceManager.GetString("BVM_MontantPreleve", resourceCulture);
            }
        }
        
        internal static string BVM_NouveauReglement {
            get {
                return ResourceManager.GetString("BVM_NouveauReglement", resourceCulture);
            }
        }
        
        internal static string BVM_PuisEnregistrez {
            get {
                return ResourceManager.GetString("BVM_PuisEnregistrez", resourceCulture);
            }
        }
        
        internal static string BVM_Rapprocher {
            get {
                return ResourceManager.GetString("BVM_Rapprocher", resourceCulture);
            }
        }
        
        internal static string BVM_Reglement {
            get {
                return ResourceManager.GetString("BVM_Reglement", resourceCulture);
            }
        }
        
        /// <summary>
        /// BVM_Resume and the other BVM_ getters pass resourceCulture exactly as it is. A caller
        /// wanting a different language must change resourceCulture or the thread's UI culture; it
        /// cannot request one through these properties.
        /// </summary>
        internal static string BVM_Resume {
            get {
                return ResourceManager.GetString("BVM_Resume", resourceCulture);
            }
        }
        
        internal static string BVM_Retour {
            get {
                return ResourceManager.GetString("BVM_Retour", resourceCulture);
            }
        }
        
        internal static string BVM_Rien {
            get {
                return ResourceManager.GetString("BVM_Rien", resourceCulture);
            }
        }
        
        internal static string BVM_Salaire {
            get {
                return ResourceManager.GetString("BVM_Salaire", resourceCulture);
            }
        }
        
        /// <summary>
        /// BVM_Titre ends the BVM_ entries. Like the rest, it returns null when no culture's
        /// resources, including the neutral ones, contain a "BVM_Titre" entry.
        /// </summary>
        internal static string BVM_Titre {
            get {
                return ResourceManager.GetString("BVM_Titre", resourceCulture);
            }
        }
        
        /// <summary>
        /// Caselia_Absente begins the Caselia_ entries. In the case-insensitive ordering these
        /// follow BVM_ and come before Cat_, because at the fourth letter "s" precedes "t".
        /// </summary>
        internal static string Caselia_Absente {
            get {
                return ResourceManager.GetString("Caselia_Absente", resourceCulture);
            }
        }
        
        internal static string Caselia_Actualiser {
            get {
                return ResourceManager.GetString("Caselia_Actualiser", resourceCulture);
            }
        }
        
        internal static string Caselia_AideOuverte {
            get {
                return ResourceManager.GetString("Caselia_AideOuverte", resourceCulture);
            }
        }
        
        internal static string Caselia_Assistance {
            get {
                return ResourceManager.GetString("Caselia_Assistance", resourceCulture);
            }
        }
        
        internal static string Caselia_Assiste {
            get {
                return ResourceManager.GetString("Caselia_Assiste", resourceCulture);
            }
        }
        
        internal static string Caselia_Assister {
            get {
                return ResourceManager.GetString("Caselia_Assister", resourceCulture);
            }
        }
        
        internal static string Caselia_Bouton {
            get {
                return ResourceManager.GetString("Caselia_Bouton", resourceCulture);
            }
        }
        
        internal static string Caselia_ChoisirFoyer {
            get {
                return ResourceManager.GetString("Caselia_ChoisirFoyer", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Caselia_Col entries run together from here through Caselia_ColVersion. Each read
        /// yields a plain string resolved at that moment. Anything that copies the value once keeps
        /// the old text after resourceCulture changes, until it reads the property again.
        /// </summary>
        internal static string Caselia_ColAbonnement {
            get {
                return ResourceManager.GetString("Caselia_ColAbonnement", resourceCulture);
            }
        }
        
        internal static string Caselia_ColAide {
            get {
                return ResourceManager.GetString("Caselia_ColAide", resourceCulture);
            }
        }
        
        internal static string Caselia_ColAssistance {
            get {
                return ResourceManager.GetString("Caselia_ColAssistance", resourceCulture);
            }
        }
        
        internal static string Caselia_ColCompte {
            get {
                return ResourceManager.GetString("Caselia_ColCompte", resourceCulture);
            }
        }
        
        internal static string Caselia_ColConnexion {
            get {
                return ResourceManager.GetString("Caselia_ColConnexion", resourceCulture);
            }
        }
        
        internal static string Caselia_ColDate {
            get {
                return ResourceManager.GetString("Caselia_ColDate", resourceCulture);
            }
        }
        
        internal static string Caselia_ColDepuis {
            get {
                return ResourceManager.GetString("Caselia_ColDepuis", resourceCulture);
            }
        }
        
        internal static string Caselia_ColEmail {
            get {
                return ResourceManager.GetString("Caselia_ColEmail", resourceCulture);
            }
        }
        
        internal static string Caselia_ColFoyer {
            get {
                return ResourceManager.GetString("Caselia_ColFoyer", resourceCulture);
            }
        }
        
        internal static string Caselia_ColLangue {
            get {
                return ResourceManager.GetString("Caselia_ColLangue", resourceCulture);
            }
        }
        
        internal static string Caselia_ColVersion {
            get {
                return ResourceManager.GetString("Caselia_ColVersion", resourceCulture);
            }
        }
        
        internal static string Caselia_CompteLabel {
            get {
                return ResourceManager.GetString("Caselia_CompteLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// The entry is returned exactly as stored. If it contains composite-format placeholders,
        /// the code using it must supply the values, because this getter passes no arguments.
        /// </summary>
        internal static string Caselia_DepuisMin {
            get {
                return ResourceManager.GetString("Caselia_DepuisMin", resourceCulture);
            }
        }
        
        internal static string Caselia_EnCours {
            get {
                return ResourceManager.GetString("Caselia_EnCours", resourceCulture);
            }
        }
        
        internal static string Caselia_Fin {
            get {
                return ResourceManager.GetString("Caselia_Fin", resourceCulture);
            }
        }
        
        internal static string Caselia_Fini {
            get {
                return ResourceManager.GetString("Caselia_Fini", resourceCulture);
            }
        }
        
        internal static string Caselia_Injoignable {
            get {
                return ResourceManager.GetString("Caselia_Injoignable", resourceCulture);
            }
        }
        
        internal static string Caselia_Journal {
            get {
                return ResourceManager.GetString("Caselia_Journal", resourceCulture);
            }
        }
        
        /// <summary>
        /// The value returned here depends on the culture. Storing it, or comparing user input
        /// against it, only gives the same result while the culture stays the same.
        /// </summary>
        internal static string Caselia_Oui {
            get {
                return ResourceManager.GetString("Caselia_Oui", resourceCulture);
            }
        }
        
        internal static string Caselia_PasDeCompte {
            get {
                return ResourceManager.GetString("Caselia_PasDeCompte", resourceCulture);
            }
        }
        
        /// <summary>
        /// Caselia_Titre and Caselia_Utilisateurs use the same two shared members as every other
        /// getter. A wrong result under one culture usually means that culture's resources lack the
        /// key and the parent or neutral text was used instead.
        /// </summary>
        internal static string Caselia_Titre {
            get {
                return ResourceManager.GetString("Caselia_Titre", resourceCulture);
            }
        }
        
        internal static string Caselia_Utilisateurs {
            get {
                return ResourceManager.GetString("Caselia_Utilisateurs", resourceCulture);
            }
        }
        
        internal static string Caselia_VoirEcran {
            get {
                return ResourceManager.GetString("Caselia_VoirEcran", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cat_Commande opens the Cat_ entries. These are separate from the Categorie_ keys that
        /// follow, so a caller never receives Categorie_ text by asking for a Cat_ property.
        /// </summary>
        internal static string Cat_Commande {
            get {
                return ResourceManager.GetString("Cat_Commande", resourceCulture);
            }
        }
        
        internal static string Cat_Facture {
            get {
                return ResourceManager.GetString("Cat_Facture", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cat_MainOeuvre and the Chantier_MainOeuvre entry further down are different keys. They
        /// can hold different text in any culture, and editing one leaves the other untouched.
        /// </summary>
        internal static string Cat_MainOeuvre {
            get {
                return ResourceManager.GetString("Cat_MainOeuvre", resourceCulture);
            }
        }
        
        internal static string Cat_MainOeuvreAide {
            get {
                return ResourceManager.GetString("Cat_MainOeuvreAide", resourceCulture);
            }
        }
        
        /// <summary>
        /// Categorie_AideAnnee starts the Categorie_ entries. Its text, like all the others, comes
        /// back exactly as stored for the current lookup culture.
        /// </summary>
        internal static string Categorie_AideAnnee {
            get {
                return ResourceManager.GetString("Categorie_AideAnnee", resourceCulture);
            }
        }
        
        internal static string Categorie_FournisseursCompte {
            get {
                return ResourceManager.GetString("Categorie_FournisseursCompte", resourceCulture);
            }
        }
        
        internal static string Categorie_ListeDoubleClic {
            get {
                return ResourceManager.GetString("Categorie_ListeDoubleClic", resourceCulture);
            }
        }
        
        internal static string Categorie_Nouvelle {
            get {
                return ResourceManager.GetString("Categorie_Nouvelle", resourceCulture);
            }
        }
        
        /// <summary>
        /// CC_Aide begins the CC_ entries, which run through CC_SorteAide. In this ordering,
        /// uppercase CC_ follows Categorie_ because case is ignored: "c" after "a" at the second
        /// letter.
        /// </summary>
        internal static string CC_Aide {
            get {
                return ResourceManager.GetString("CC_Aide", resourceCulture);
            }
        }
        
        internal static string CC_Beneficiaire {
            get {
                return ResourceManager.GetString("CC_Beneficiaire", resourceCulture);
            }
        }
        
        internal static string CC_Contrepartie {
            get {
                return ResourceManager.GetString("CC_Contrepartie", resourceCulture);
            }
        }
        
        internal static string CC_ContrepartieAide {
            get {
                return ResourceManager.GetString("CC_ContrepartieAide", resourceCulture);
            }
        }
        
        /// <summary>
        /// CC_Credit and CC_Debit each have a matching Aide entry, making four independent lookups.
        /// No getter pairs them, so a missing Aide text turns up as null only where that property
        /// is read.
        /// </summary>
        internal static string CC_Credit {
            get {
                return ResourceManager.GetString("CC_Credit", resourceCulture);
            }
        }
        
        internal static string CC_CreditAide {
            get {
                return ResourceManager.GetString("CC_CreditAide", resourceCulture);
            }
        }
        
        internal static string CC_Debit {
            get {
                return ResourceManager.GetString("CC_Debit", resourceCulture);
            }
        }
        
        internal static string CC_DebitAide {
            get {
                return ResourceManager.GetString("CC_DebitAide", resourceCulture);
            }
        }
        
        internal static string CC_HorsBanque {
            get {
                return ResourceManager.GetString("CC_HorsBanque", resourceCulture);
            }
        }
        
        /// <summary>
        /// CC_NonRapprochee and the CC_Rapprochee entry further down hold separate texts. Nothing
        /// here derives one from the other or switches between them.
        /// </summary>
        internal static string CC_NonRapprochee {
            get {
                return ResourceManager.GetString("CC_NonRapprochee", resourceCulture);
            }
        }
        
        internal static string CC_NouvelleAide {
            get {
                return ResourceManager.GetString("CC_NouvelleAide", resourceCulture);
            }
        }
        
        internal static string CC_OngletLigne {
            get {
                return ResourceManager.GetString("CC_OngletLigne", resourceCulture);
            }
        }
        
        internal static string CC_PayePerso {
            get {
                return ResourceManager.GetString("CC_PayePerso", resourceCulture);
            }
        }
        
        internal static string CC_Rapprochee {
            get {
                return ResourceManager.GetString("CC_Rapprochee", resourceCulture);
            }
        }
        
        internal static string CC_RapprochementAide {
            get {
                return ResourceManager.GetString("CC_RapprochementAide", resourceCulture);
            }
        }
        
        internal static string CC_RapprochementCompte {
            get {
                return ResourceManager.GetString("CC_RapprochementCompte", resourceCulture);
            }
        }
        
        /// <summary>
        /// CC_Report and CC_ReportAide are resolved independently. Adding a culture's translation
        /// for one does not cover the other, which keeps falling back until its own entry is added.
        /// </summary>
        internal static string CC_Report {
            get {
                return ResourceManager.GetString("CC_Report", resourceCulture);
            }
        }
        
        internal static string CC_ReportAide {
            get {
                return ResourceManager.GetString("CC_ReportAide", resourceCulture);
            }
        }
        
        internal static string CC_Resume {
            get {
                return ResourceManager.GetString("CC_Resume", resourceCulture);
            }
        }
        
        internal static string CC_SorteAide {
            get {
                return ResourceManager.GetString("CC_SorteAide", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chan_APlanifier opens the short Chan_ set of four entries. It is distinct from the
        /// Chantier_ keys that follow, even though the two prefixes share their first letters.
        /// </summary>
        internal static string Chan_APlanifier {
            get {
                return ResourceManager.GetString("Chan_APlanifier", resourceCulture);
            }
        }
        
        internal static string Chan_EnCours {
            get {
                return ResourceManager.GetString("Chan_EnCours", resourceCulture);
            }
        }
        
        internal static string Chan_Receptionne {
            get {
                return ResourceManager.GetString("Chan_Receptionne", resourceCulture);
            }
        }
        
        internal static string Chan_Termine {
            get {
                return ResourceManager.GetString("Chan_Termine", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chantier_AchatBien begins the largest group in this class, which runs through
        /// Chantier_VenteFacturee. Every getter in the group works like the others: a fresh
        /// GetString call on each read, with no validation or fallback text of its own.
        /// </summary>
        internal static string Chantier_AchatBien {
            get {
                return ResourceManager.GetString("Chantier_AchatBien", resourceCulture);
            }
        }
        
        internal static string Chantier_AchatsHT {
            get {
                return ResourceManager.GetString("Chantier_AchatsHT", resourceCulture);
            }
        }
        
        internal static string Chantier_AffairesCompte {
            get {
                return ResourceManager.GetString("Chantier_AffairesCompte", resourceCulture);
            }
        }
        
        internal static string Chantier_AideDepenses {
            get {
                return ResourceManager.GetString("Chantier_AideDepenses", resourceCulture);
            }
        }
        
        internal static string Chantier_AucunDansListe {
            get {
                return ResourceManager.GetString("Chantier_AucunDansListe", resourceCulture);
            }
        }
        
        internal static string Chantier_Avancement {
            get {
                return ResourceManager.GetString("Chantier_Avancement", resourceCulture);
            }
        }
        
        internal static string Chantier_AvancementAffiche {
            get {
                return ResourceManager.GetString("Chantier_AvancementAffiche", resourceCulture);
            }
        }
        
        internal static string Chantier_AvancementAide {
            get {
                return ResourceManager.GetString("Chantier_AvancementAide", resourceCulture);
            }
        }
        
        internal static string Chantier_Budget {
            get {
                return ResourceManager.GetString("Chantier_Budget", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chantier_BudgetHT and the Chantier_BudgetTTC entry below are separate keys. No amount is
        /// computed anywhere in these getters; they only return stored text.
        /// </summary>
        internal static string Chantier_BudgetHT {
            get {
                return ResourceManager.GetString("Chantier_BudgetHT", resourceCulture);
            }
        }
        
        internal static string Chantier_BudgetPrevu {
            get {
                return ResourceManager.GetString("Chantier_BudgetPrevu", resourceCulture);
            }
        }
        
        internal static string Chantier_BudgetPrevuAide {
            get {
                return ResourceManager.GetString("Chantier_BudgetPrevuAide", resourceCulture);
            }
        }
        
        internal static string Chantier_BudgetTTC {
            get {
                return ResourceManager.GetString("Chantier_BudgetTTC", resourceCulture);
            }
        }
        
        internal static string Chantier_Consolide {
            get {
                return ResourceManager.GetString("Chantier_Consolide", resourceCulture);
            }
        }
        
        internal static string Chantier_CoutFinalPrevu {
            get {
                return ResourceManager.GetString("Chantier_CoutFinalPrevu", resourceCulture);
            }
        }
        
        internal static string Chantier_CoutTotal {
            get {
                return ResourceManager.GetString("Chantier_CoutTotal", resourceCulture);
            }
        }
        
        internal static string Chantier_DateFermeture {
            get {
                return ResourceManager.GetString("Chantier_DateFermeture", resourceCulture);
            }
        }
        
        internal static string Chantier_DateFinReelle {
            get {
                return ResourceManager.GetString("Chantier_DateFinReelle", resourceCulture);
            }
        }
        
        internal static string Chantier_DateOuverture {
            get {
                return ResourceManager.GetString("Chantier_DateOuverture", resourceCulture);
            }
        }
        
        internal static string Chantier_DateReception {
            get {
                return ResourceManager.GetString("Chantier_DateReception", resourceCulture);
            }
        }
        
        internal static string Chantier_DepensesParCategorie {
            get {
                return ResourceManager.GetString("Chantier_DepensesParCategorie", resourceCulture);
            }
        }
        
        internal static string Chantier_DepenseTTC {
            get {
                return ResourceManager.GetString("Chantier_DepenseTTC", resourceCulture);
            }
        }
        
        internal static string Chantier_DocumentsDuChantier {
            get {
                return ResourceManager.GetString("Chantier_DocumentsDuChantier", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chantier_EcartHT and Chantier_EcartTTC follow the same pattern: two independent entries,
        /// each resolved through its own chain of fallback cultures.
        /// </summary>
        internal static string Chantier_EcartHT {
            get {
                return ResourceManager.GetString("Chantier_EcartHT", resourceCulture);
            }
        }
        
        internal static string Chantier_EcartTTC {
            get {
                return ResourceManager.GetString("Chantier_EcartTTC", resourceCulture);
            }
        }
        
        internal static string Chantier_FactureClientHT {
            get {
                return ResourceManager.GetString("Chantier_FactureClientHT", resourceCulture);
            }
        }
        
        internal static string Chantier_FacturesClients {
            get {
                return ResourceManager.GetString("Chantier_FacturesClients", resourceCulture);
            }
        }
        
        internal static string Chantier_FacturesClientsCompte {
            get {
                return ResourceManager.GetString("Chantier_FacturesClientsCompte", resourceCulture);
            }
        }
        
        internal static string Chantier_FacturesFournisseurs {
            get {
                return ResourceManager.GetString("Chantier_FacturesFournisseurs", resourceCulture);
            }
        }
        
        internal static string Chantier_FacturesFournisseursCompte {
            get {
                return ResourceManager.GetString("Chantier_FacturesFournisseursCompte", resourceCulture);
            }
        }
        
        internal static string Chantier_Fermeture {
            get {
                return ResourceManager.GetString("Chantier_Fermeture", resourceCulture);
            }
        }
        
        internal static string Chantier_FicheCompleteAide {
            get {
                return ResourceManager.GetString("Chantier_FicheCompleteAide", resourceCulture);
            }
        }
        
        internal static string Chantier_FicheDuChantier {
            get {
                return ResourceManager.GetString("Chantier_FicheDuChantier", resourceCulture);
            }
        }
        
        internal static string Chantier_FraisAchat {
            get {
                return ResourceManager.GetString("Chantier_FraisAchat", resourceCulture);
            }
        }
        
        internal static string Chantier_FraisAchatAide {
            get {
                return ResourceManager.GetString("Chantier_FraisAchatAide", resourceCulture);
            }
        }
        
        internal static string Chantier_Heures {
            get {
                return ResourceManager.GetString("Chantier_Heures", resourceCulture);
            }
        }
        
        internal static string Chantier_ListeAide {
            get {
                return ResourceManager.GetString("Chantier_ListeAide", resourceCulture);
            }
        }
        
        internal static string Chantier_ListeDoubleClic {
            get {
                return ResourceManager.GetString("Chantier_ListeDoubleClic", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chantier_ListeFermes, Chantier_ListeInternes, Chantier_ListeOuverts and
        /// Chantier_ListeTous sit together because of the alphabetical ordering. Their getters
        /// share no logic beyond the common lookup.
        /// </summary>
        internal static string Chantier_ListeFermes {
            get {
                return ResourceManager.GetString("Chantier_ListeFermes", resourceCulture);
            }
        }
        
        internal static string Chantier_ListeInternes {
            get {
                return ResourceManager.GetString("Chantier_ListeInternes", resourceCulture);
            }
        }
        
        internal static string Chantier_ListeOuverts {
            get {
                return ResourceManager.GetString("Chantier_ListeOuverts", resourceCulture);
            }
        }
        
        internal static string Chantier_ListeTous {
            get {
                return ResourceManager.GetString("Chantier_ListeTous", resourceCulture);
            }
        }
        
        internal static string Chantier_MainOeuvre {
            get {
                return ResourceManager.GetString("Chantier_MainOeuvre", resourceCulture);
            }
        }
        
        internal static string Chantier_MainOeuvreFacturable {
            get {
                return ResourceManager.GetString("Chantier_MainOeuvreFacturable", resourceCulture);
            }
        }
        
        internal static string Chantier_MargeFinalePrevue {
            get {
                return ResourceManager.GetString("Chantier_MargeFinalePrevue", resourceCulture);
            }
        }
        
        internal static string Chantier_MargePrevueVente {
            get {
                return ResourceManager.GetString("Chantier_MargePrevueVente", resourceCulture);
            }
        }
        
        internal static string Chantier_MargeVente {
            get {
                return ResourceManager.GetString("Chantier_MargeVente", resourceCulture);
            }
        }
        
        internal static string Chantier_Nouveau {
            get {
                return ResourceManager.GetString("Chantier_Nouveau", resourceCulture);
            }
        }
        
        internal static string Chantier_NouveauClient {
            get {
                return ResourceManager.GetString("Chantier_NouveauClient", resourceCulture);
            }
        }
        
        internal static string Chantier_NouveauInterne {
            get {
                return ResourceManager.GetString("Chantier_NouveauInterne", resourceCulture);
            }
        }
        
        internal static string Chantier_NouveauQuel {
            get {
                return ResourceManager.GetString("Chantier_NouveauQuel", resourceCulture);
            }
        }
        
        internal static string Chantier_NouveauSelonListe {
            get {
                return ResourceManager.GetString("Chantier_NouveauSelonListe", resourceCulture);
            }
        }
        
        internal static string Chantier_NouveauSelonOnglet {
            get {
                return ResourceManager.GetString("Chantier_NouveauSelonOnglet", resourceCulture);
            }
        }
        
        internal static string Chantier_Ouverture {
            get {
                return ResourceManager.GetString("Chantier_Ouverture", resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing here chooses between singular and plural. Chantier_Pluriel simply returns its
        /// own entry, so picking it over another text by count is left to the code reading it.
        /// </summary>
        internal static string Chantier_Pluriel {
            get {
                return ResourceManager.GetString("Chantier_Pluriel", resourceCulture);
            }
        }
        
        internal static string Chantier_Precedent {
            get {
                return ResourceManager.GetString("Chantier_Precedent", resourceCulture);
            }
        }
        
        internal static string Chantier_PrixAchat {
            get {
                return ResourceManager.GetString("Chantier_PrixAchat", resourceCulture);
            }
        }
        
        internal static string Chantier_PrixVentePrevu {
            get {
                return ResourceManager.GetString("Chantier_PrixVentePrevu", resourceCulture);
            }
        }
        
        internal static string Chantier_Regle {
            get {
                return ResourceManager.GetString("Chantier_Regle", resourceCulture);
            }
        }
        
        internal static string Chantier_ResteADepenser {
            get {
                return ResourceManager.GetString("Chantier_ResteADepenser", resourceCulture);
            }
        }
        
        internal static string Chantier_ResteAPayer {
            get {
                return ResourceManager.GetString("Chantier_ResteAPayer", resourceCulture);
            }
        }
        
        internal static string Chantier_SansClient {
            get {
                return ResourceManager.GetString("Chantier_SansClient", resourceCulture);
            }
        }
        
        internal static string Chantier_SansDevis {
            get {
                return ResourceManager.GetString("Chantier_SansDevis", resourceCulture);
            }
        }
        
        internal static string Chantier_Suivant {
            get {
                return ResourceManager.GetString("Chantier_Suivant", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chantier_TvaRecuperable and its Aide entry are separate lookups. Translating one does
        /// not translate the other.
        /// </summary>
        internal static string Chantier_TvaRecuperable {
            get {
                return ResourceManager.GetString("Chantier_TvaRecuperable", resourceCulture);
            }
        }
        
        internal static string Chantier_TvaRecuperableAide {
            get {
                return ResourceManager.GetString("Chantier_TvaRecuperableAide", resourceCulture);
            }
        }
        
        internal static string Chantier_TypeAide {
            get {
                return ResourceManager.GetString("Chantier_TypeAide", resourceCulture);
            }
        }
        
        internal static string Chantier_VenteFacturee {
            get {
                return ResourceManager.GetString("Chantier_VenteFacturee", resourceCulture);
            }
        }
        
        /// <summary>
        /// ChVM_Enregistrez opens the two ChVM_ entries. Ignoring case, these sort after Chantier_
        /// because "v" follows "a" at the third letter.
        /// </summary>
        internal static string ChVM_Enregistrez {
            get {
                return ResourceManager.GetString("ChVM_Enregistrez", resourceCulture);
            }
        }
        
        internal static string ChVM_Ferme {
            get {
                return ResourceManager.GetString("ChVM_Ferme", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cm_Aucun opens the Cm_ entries. Cm_Singulier and Cm_Pluriel below are separate keys, and
        /// nothing in these getters picks one form by count.
        /// </summary>
        internal static string Cm_Aucun {
            get {
                return ResourceManager.GetString("Cm_Aucun", resourceCulture);
            }
        }
        
        internal static string Cm_Nouveau {
            get {
                return ResourceManager.GetString("Cm_Nouveau", resourceCulture);
            }
        }
        
        internal static string Cm_Pluriel {
            get {
                return ResourceManager.GetString("Cm_Pluriel", resourceCulture);
            }
        }
        
        internal static string Cm_Singulier {
            get {
                return ResourceManager.GetString("Cm_Singulier", resourceCulture);
            }
        }
        
        /// <summary>
        /// Code_Accepte begins the Code_ entries, which run to the end of the class. Despite the
        /// prefix, each value is the text for resourceCulture. These values change with culture and
        /// are unsuitable as stable identifiers to store in data or compare across sessions.
        /// </summary>
        internal static string Code_Accepte {
            get {
                return ResourceManager.GetString("Code_Accepte", resourceCulture);
            }
        }
        
        internal static string Code_Annulee {
            get {
                return ResourceManager.GetString("Code_Annulee", resourceCulture);
            }
        }
        
        internal static string Code_ARapprocher {
            get {
                return ResourceManager.GetString("Code_ARapprocher", resourceCulture);
            }
        }
        
        /// <summary>
        /// Code_ATraduire is looked up like any other key. If its entry is missing from every set
        /// of resources, including the neutral ones, it comes back null.
        /// </summary>
        internal static string Code_ATraduire {
            get {
                return ResourceManager.GetString("Code_ATraduire", resourceCulture);
            }
        }
        
        internal static string Code_ATraiter {
            get {
                return ResourceManager.GetString("Code_ATraiter", resourceCulture);
            }
        }
        
        internal static string Code_AVerifier {
            get {
                return ResourceManager.GetString("Code_AVerifier", resourceCulture);
            }
        }
        
        internal static string Code_Brouillon {
            get {
                return ResourceManager.GetString("Code_Brouillon", resourceCulture);
            }
        }
        
        /// <summary>
        /// Code_BulImpaye, Code_BulPartiel and Code_BulPaye are three independent texts. Choosing
        /// among them is left to the caller, since the getters inspect no amounts or state.
        /// </summary>
        internal static string Code_BulImpaye {
            get {
                return ResourceManager.GetString("Code_BulImpaye", resourceCulture);
            }
        }
        
        internal static string Code_Bulletins {
            get {
                return ResourceManager.GetString("Code_Bulletins", resourceCulture);
            }
        }
        
        internal static string Code_BulPartiel {
            get {
                return ResourceManager.GetString("Code_BulPartiel", resourceCulture);
            }
        }
        
        internal static string Code_BulPaye {
            get {
                return ResourceManager.GetString("Code_BulPaye", resourceCulture);
            }
        }
        
        internal static string Code_CarteBancaire {
            get {
                return ResourceManager.GetString("Code_CarteBancaire", resourceCulture);
            }
        }
        
        internal static string Code_Cheque {
            get {
                return ResourceManager.GetString("Code_Cheque", resourceCulture);
            }
        }
        
        internal static string Code_Cloture {
            get {
                return ResourceManager.GetString("Code_Cloture", resourceCulture);
            }
        }
        
        internal static string Code_CompteCourant {
            get {
                return ResourceManager.GetString("Code_CompteCourant", resourceCulture);
            }
        }
        
        internal static string Code_Contestee {
            get {
                return ResourceManager.GetString("Code_Contestee", resourceCulture);
            }
        }
        
        internal static string Code_Credits {
            get {
                return ResourceManager.GetString("Code_Credits", resourceCulture);
            }
        }
        
        internal static string Code_Debits {
            get {
                return ResourceManager.GetString("Code_Debits", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Code_Doc entries, from Code_DocImpayee through Code_DocRegleeNonRapprochee, each
        /// resolve their own key. Adding a new variant means adding both a getter here and a
        /// matching resource entry.
        /// </summary>
        internal static string Code_DocImpayee {
            get {
                return ResourceManager.GetString("Code_DocImpayee", resourceCulture);
            }
        }
        
        internal static string Code_DocPartielle {
            get {
                return ResourceManager.GetString("Code_DocPartielle", resourceCulture);
            }
        }
        
        internal static string Code_DocReglee {
            get {
                return ResourceManager.GetString("Code_DocReglee", resourceCulture);
            }
        }
        
        internal static string Code_DocRegleeNonRapprochee {
            get {
                return ResourceManager.GetString("Code_DocRegleeNonRapprochee", resourceCulture);
            }
        }
        
        /// <summary>
        /// Code_EcartsArrondi returns its stored entry as is. No rounding or numeric work takes
        /// place in this getter.
        /// </summary>
        internal static string Code_EcartsArrondi {
            get {
                return ResourceManager.GetString("Code_EcartsArrondi", resourceCulture);
            }
        }
        
        internal static string Code_Emise {
            get {
                return ResourceManager.GetString("Code_Emise", resourceCulture);
            }
        }
        
        internal static string Code_EnCours {
            get {
                return ResourceManager.GetString("Code_EnCours", resourceCulture);
            }
        }
        
        internal static string Code_Envoye {
            get {
                return ResourceManager.GetString("Code_Envoye", resourceCulture);
            }
        }
        
        internal static string Code_Erreur {
            get {
                return ResourceManager.GetString("Code_Erreur", resourceCulture);
            }
        }
        
        /// <summary>
        /// Code_ErreursLecture, like every getter, throws nothing itself. The only exceptions come
        /// from GetString: a non-string entry, or resources that cannot be found at all.
        /// </summary>
        internal static string Code_ErreursLecture {
            get {
                return ResourceManager.GetString("Code_ErreursLecture", resourceCulture);
            }
        }
        
        /// <summary>
        /// Code_Especes is the last entry. A new key added to this class keeps the alphabetical
        /// pattern if it is inserted at the right place, though the lookup works in any order.
        /// </summary>
        internal static string Code_Especes {
            get {
                return ResourceManager.GetString("Code_Especes", resourceCulture);
            }
        }
    }
}
