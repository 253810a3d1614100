/*
 * Declares a console component that adds nothing to its empty base.
 */
namespace DevCon
{
    using UnityEngine;
    using CIG;
    using DevCon;
    using Localisation;
    using IXBERO.Core;
    using LanvoRix;

    public class TROTOConsole : ConsoleBase
    {
    }
}
