/*
 * Holds one appointment's details as an immutable positional record compared by value.
 */
using System;

namespace DalsaLix.Services;

public record InfosRendezVous(int SocieteId, int NoteId, int Sequence, string Motif, DateTime Debut, decimal Duree, string Lieu, string NomSociete, string ExpediteurEmail, string Signataire = "");
