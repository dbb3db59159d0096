/*
 * Five absence kinds; an unset value reads as Vacances.
 */
namespace DalsaLix.Models;

public enum TypeAbsence { Vacances, Permiso, Baja, Autre, Compensation }
