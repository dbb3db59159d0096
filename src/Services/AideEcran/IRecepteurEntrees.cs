/*
 * Contract that takes pointer, key and clipboard input, and raises TexteCopie with copied text.
 */
using System;

namespace DalsaLix.Services.AideEcran;

public interface IRecepteurEntrees
{
    void Pointeur(byte boutons, int x, int y);
    void Touche(bool appuyee, uint keysym);
    void PressePapiers(string texte);
    event Action<string> TexteCopie;
}
