using DalsaLix.Models;
using Npgsql;

namespace DalsaLix.Services;

/// Une photo déjà choisie mais pas encore enregistrée : dossier, société, compte et clé
/// de la ligne, propriétaire, format, annotation et date de la prise.
public record PhotoEnAttente(
    string Dossier, int SocieteId, string Compte, string Cle,
    Proprietaire Proprietaire, int ProprietaireId,
    string Format, string Annotation, DateTime PriseLe);
