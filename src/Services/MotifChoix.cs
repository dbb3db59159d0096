/*
 * Four choice motives; Unique comes first with value 0.
 */
namespace DalsaLix.Services;

public enum MotifChoix { Unique, ParNif, Inconnu, Ambigu }
