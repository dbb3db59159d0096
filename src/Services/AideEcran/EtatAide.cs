/*
 * Three connection states; a fresh value starts as Aucune, value 0.
 */
namespace DalsaLix.Services.AideEcran;

public enum EtatAide { Aucune, EnAttente, Connectee }
