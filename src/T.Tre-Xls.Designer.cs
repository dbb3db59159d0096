namespace DalsaLix {
    internal partial class T {
        
        internal static string Tre_RSalaires {
            get {
                return ResourceManager.GetString("Tre_RSalaires", resourceCulture);
            }
        }
        
        internal static string Tre_RSecuriteSociale {
            get {
                return ResourceManager.GetString("Tre_RSecuriteSociale", resourceCulture);
            }
        }
        
        internal static string Tre_Salaire {
            get {
                return ResourceManager.GetString("Tre_Salaire", resourceCulture);
            }
        }
        
        internal static string Tre_SansPonderes {
            get {
                return ResourceManager.GetString("Tre_SansPonderes", resourceCulture);
            }
        }
        
        internal static string Tre_ScenariosImprimes {
            get {
                return ResourceManager.GetString("Tre_ScenariosImprimes", resourceCulture);
            }
        }
        
        internal static string Tre_Semaine {
            get {
                return ResourceManager.GetString("Tre_Semaine", resourceCulture);
            }
        }
        
        internal static string Tre_Simulation {
            get {
                return ResourceManager.GetString("Tre_Simulation", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeActuel {
            get {
                return ResourceManager.GetString("Tre_SoldeActuel", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeAu {
            get {
                return ResourceManager.GetString("Tre_SoldeAu", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeDebut {
            get {
                return ResourceManager.GetString("Tre_SoldeDebut", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeFin {
            get {
                return ResourceManager.GetString("Tre_SoldeFin", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeFinSansSimulation {
            get {
                return ResourceManager.GetString("Tre_SoldeFinSansSimulation", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeFutur {
            get {
                return ResourceManager.GetString("Tre_SoldeFutur", resourceCulture);
            }
        }
        
        internal static string Tre_SoldeLe {
            get {
                return ResourceManager.GetString("Tre_SoldeLe", resourceCulture);
            }
        }
        
        internal static string Tre_Titre {
            get {
                return ResourceManager.GetString("Tre_Titre", resourceCulture);
            }
        }
        
        internal static string Tre_TitrePdf {
            get {
                return ResourceManager.GetString("Tre_TitrePdf", resourceCulture);
            }
        }
        
        internal static string Tre_TotalDepenses {
            get {
                return ResourceManager.GetString("Tre_TotalDepenses", resourceCulture);
            }
        }
        
        internal static string Tre_TotalRecettes {
            get {
                return ResourceManager.GetString("Tre_TotalRecettes", resourceCulture);
            }
        }
        
        internal static string Tre_TuileSous {
            get {
                return ResourceManager.GetString("Tre_TuileSous", resourceCulture);
            }
        }
        
        internal static string Type_Devis {
            get {
                return ResourceManager.GetString("Type_Devis", resourceCulture);
            }
        }
        
        internal static string Type_Facture {
            get {
                return ResourceManager.GetString("Type_Facture", resourceCulture);
            }
        }
        
        internal static string Unite_Nouvelle {
            get {
                return ResourceManager.GetString("Unite_Nouvelle", resourceCulture);
            }
        }
        
        internal static string Unite_Unite {
            get {
                return ResourceManager.GetString("Unite_Unite", resourceCulture);
            }
        }
        
        internal static string VM_AucuneSupprimable {
            get {
                return ResourceManager.GetString("VM_AucuneSupprimable", resourceCulture);
            }
        }
        
        internal static string VM_FactureClientAttention {
            get {
                return ResourceManager.GetString("VM_FactureClientAttention", resourceCulture);
            }
        }
        
        internal static string VM_Modifiee {
            get {
                return ResourceManager.GetString("VM_Modifiee", resourceCulture);
            }
        }
        
        internal static string VM_NePeuventPas {
            get {
                return ResourceManager.GetString("VM_NePeuventPas", resourceCulture);
            }
        }
        
        internal static string VM_SupprimerPlusieurs {
            get {
                return ResourceManager.GetString("VM_SupprimerPlusieurs", resourceCulture);
            }
        }
        
        internal static string Wa_Application {
            get {
                return ResourceManager.GetString("Wa_Application", resourceCulture);
            }
        }
        
        internal static string Wa_AsTuEnvoye {
            get {
                return ResourceManager.GetString("Wa_AsTuEnvoye", resourceCulture);
            }
        }
        
        internal static string Wa_Bouton {
            get {
                return ResourceManager.GetString("Wa_Bouton", resourceCulture);
            }
        }
        
        internal static string Wa_Envoye {
            get {
                return ResourceManager.GetString("Wa_Envoye", resourceCulture);
            }
        }
        
        internal static string Wa_MessageDevis {
            get {
                return ResourceManager.GetString("Wa_MessageDevis", resourceCulture);
            }
        }
        
        internal static string Wa_MessageFacture {
            get {
                return ResourceManager.GetString("Wa_MessageFacture", resourceCulture);
            }
        }
        
        internal static string Wa_MessageSalarie {
            get {
                return ResourceManager.GetString("Wa_MessageSalarie", resourceCulture);
            }
        }
        
        internal static string Wa_OuvrirAvec {
            get {
                return ResourceManager.GetString("Wa_OuvrirAvec", resourceCulture);
            }
        }
        
        internal static string Wa_SansNumero {
            get {
                return ResourceManager.GetString("Wa_SansNumero", resourceCulture);
            }
        }
        
        internal static string Wa_SansNumeroSalarie {
            get {
                return ResourceManager.GetString("Wa_SansNumeroSalarie", resourceCulture);
            }
        }
        
        internal static string Wa_SansResponsable {
            get {
                return ResourceManager.GetString("Wa_SansResponsable", resourceCulture);
            }
        }
        
        internal static string Wa_Web {
            get {
                return ResourceManager.GetString("Wa_Web", resourceCulture);
            }
        }
        
        internal static string Xls_Banco {
            get {
                return ResourceManager.GetString("Xls_Banco", resourceCulture);
            }
        }
        
        internal static string Xls_Base {
            get {
                return ResourceManager.GetString("Xls_Base", resourceCulture);
            }
        }
        
        internal static string Xls_Bruto {
            get {
                return ResourceManager.GetString("Xls_Bruto", resourceCulture);
            }
        }
        
        internal static string Xls_Cliente {
            get {
                return ResourceManager.GetString("Xls_Cliente", resourceCulture);
            }
        }
        
        internal static string Xls_Concepto {
            get {
                return ResourceManager.GetString("Xls_Concepto", resourceCulture);
            }
        }
        
        internal static string Xls_Contrapartida {
            get {
                return ResourceManager.GetString("Xls_Contrapartida", resourceCulture);
            }
        }
        
        internal static string Xls_CuentaSocia {
            get {
                return ResourceManager.GetString("Xls_CuentaSocia", resourceCulture);
            }
        }
        
        internal static string Xls_Diferencia {
            get {
                return ResourceManager.GetString("Xls_Diferencia", resourceCulture);
            }
        }
        
        internal static string Xls_EcartReleve {
            get {
                return ResourceManager.GetString("Xls_EcartReleve", resourceCulture);
            }
        }
        
        internal static string Xls_Emitidas {
            get {
                return ResourceManager.GetString("Xls_Emitidas", resourceCulture);
            }
        }
        
        internal static string Xls_Fecha {
            get {
                return ResourceManager.GetString("Xls_Fecha", resourceCulture);
            }
        }
        
        internal static string Xls_FechaCargoTarjeta {
            get {
                return ResourceManager.GetString("Xls_FechaCargoTarjeta", resourceCulture);
            }
        }
        
        internal static string Xls_FechaPago {
            get {
                return ResourceManager.GetString("Xls_FechaPago", resourceCulture);
            }
        }
        
        internal static string Xls_Importe {
            get {
                return ResourceManager.GetString("Xls_Importe", resourceCulture);
            }
        }
        
        internal static string Xls_Impuestos {
            get {
                return ResourceManager.GetString("Xls_Impuestos", resourceCulture);
            }
        }
        
        internal static string Xls_Incidencias {
            get {
                return ResourceManager.GetString("Xls_Incidencias", resourceCulture);
            }
        }
        
        internal static string Xls_Irpf {
            get {
                return ResourceManager.GetString("Xls_Irpf", resourceCulture);
            }
        }
        
        internal static string Xls_Iva {
            get {
                return ResourceManager.GetString("Xls_Iva", resourceCulture);
            }
        }
        
        internal static string Xls_IvaRepercutido {
            get {
                return ResourceManager.GetString("Xls_IvaRepercutido", resourceCulture);
            }
        }
        
        internal static string Xls_IvaSoportado {
            get {
                return ResourceManager.GetString("Xls_IvaSoportado", resourceCulture);
            }
        }
        
        internal static string Xls_MedioPago {
            get {
                return ResourceManager.GetString("Xls_MedioPago", resourceCulture);
            }
        }
        
        internal static string Xls_Mes {
            get {
                return ResourceManager.GetString("Xls_Mes", resourceCulture);
            }
        }
        
        internal static string Xls_Modelo {
            get {
                return ResourceManager.GetString("Xls_Modelo", resourceCulture);
            }
        }
        
        internal static string Xls_Neto {
            get {
                return ResourceManager.GetString("Xls_Neto", resourceCulture);
            }
        }
        
        internal static string Xls_Nif {
            get {
                return ResourceManager.GetString("Xls_Nif", resourceCulture);
            }
        }
        
        internal static string Xls_NoConciliada {
            get {
                return ResourceManager.GetString("Xls_NoConciliada", resourceCulture);
            }
        }
        
        internal static string Xls_Nominas {
            get {
                return ResourceManager.GetString("Xls_Nominas", resourceCulture);
            }
        }
        
        internal static string Xls_NumFactura {
            get {
                return ResourceManager.GetString("Xls_NumFactura", resourceCulture);
            }
        }
        
        internal static string Xls_NumGestor {
            get {
                return ResourceManager.GetString("Xls_NumGestor", resourceCulture);
            }
        }
        
        internal static string Xls_Organismo {
            get {
                return ResourceManager.GetString("Xls_Organismo", resourceCulture);
            }
        }
        
        internal static string Xls_OtrosNumeros {
            get {
                return ResourceManager.GetString("Xls_OtrosNumeros", resourceCulture);
            }
        }
        
        internal static string Xls_Periodo {
            get {
                return ResourceManager.GetString("Xls_Periodo", resourceCulture);
            }
        }
        
        internal static string Xls_Proveedor {
            get {
                return ResourceManager.GetString("Xls_Proveedor", resourceCulture);
            }
        }
        
        internal static string Xls_RapprochementPartiel {
            get {
                return ResourceManager.GetString("Xls_RapprochementPartiel", resourceCulture);
            }
        }
        
        internal static string Xls_Recibidas {
            get {
                return ResourceManager.GetString("Xls_Recibidas", resourceCulture);
            }
        }
        
        internal static string Xls_Resumen {
            get {
                return ResourceManager.GetString("Xls_Resumen", resourceCulture);
            }
        }
        
        internal static string Xls_SinIncidencias {
            get {
                return ResourceManager.GetString("Xls_SinIncidencias", resourceCulture);
            }
        }
        
        internal static string Xls_SinPdf {
            get {
                return ResourceManager.GetString("Xls_SinPdf", resourceCulture);
            }
        }
        
        internal static string Xls_SinRojo {
            get {
                return ResourceManager.GetString("Xls_SinRojo", resourceCulture);
            }
        }
        
        internal static string Xls_SsEmpresa {
            get {
                return ResourceManager.GetString("Xls_SsEmpresa", resourceCulture);
            }
        }
        
        internal static string Xls_SsTrabajador {
            get {
                return ResourceManager.GetString("Xls_SsTrabajador", resourceCulture);
            }
        }
        
        internal static string Xls_Tarjeta {
            get {
                return ResourceManager.GetString("Xls_Tarjeta", resourceCulture);
            }
        }
        
        internal static string Xls_Tipo {
            get {
                return ResourceManager.GetString("Xls_Tipo", resourceCulture);
            }
        }
        
        internal static string Xls_Total {
            get {
                return ResourceManager.GetString("Xls_Total", resourceCulture);
            }
        }
        
        internal static string Xls_Trabajador {
            get {
                return ResourceManager.GetString("Xls_Trabajador", resourceCulture);
            }
        }
        
        internal static string Xls_VariosNumeros {
            get {
                return ResourceManager.GetString("Xls_VariosNumeros", resourceCulture);
            }
        }
    }
}
