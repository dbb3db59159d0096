/*
 * Three origin modes, Canal, Apporteur or ClientExistant; the default is Canal.
 */
namespace DalsaLix.ViewModels;

public enum ModeOrigine { Canal, Apporteur, ClientExistant }
