using System;
using System.Runtime.InteropServices;

namespace BELSAZA
{
    [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("95D31C8E-8A3D-4CFD-80C7-066F26FEEA0D")]
    public struct TVersieRecord
    {
        /// <summary>
        /// PlugIn Versie Nummer - Major 
        /// Wijzigt als externe code gewijzigd moeten worden (bijvoorbeeld VB plugin)
        /// </summary>
        public int berPlugInVersieMajor;
        /// <summary>
        /// PlugIn Versie Nummer - Minor
        /// Wijzigt als interne code gewijzigd moet worden (logica wijziging)
        /// </summary>
        public int berPlugInVersieMinor;
        /// <summary>
        /// PlugIn Versie Nummer - Release
        /// Wijzigt bij andere wijzigingen (zoals code formattering)
        /// </summary>
        public int berPlugInVersieRelease;

        /// <summary>
        /// Datum waarop de VB plugin en Net plugin in gebruik zijn genomen
        /// Deze <see cref="berPlugInVersieMajor"/> wordt verhoogd bij een dergelijke wijziging.
        /// </summary>
        public int berPlugInIngangsDatum;

        /// <summary>
        /// De eerste gebruikte berekeningsversie van deze plugin
        /// </summary>
        public int berEersteBerekeningsVersie;

        /// <summary>
        /// De laatste gebruikte berekeningsversie
        /// </summary>
        public int berLaatsteBerekeningsVersie;
    }
}
