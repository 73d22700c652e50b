using System;
using System.Runtime.InteropServices;

namespace BELSAZA
{
    /// <summary>
    /// Extra gegevens voor aanlevering bij een weblocatie. 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("829B51A1-D8E7-4563-A504-61FB7BB5F5EC")]
    public struct TVTLBExtra
    {
        /// <summary>
        /// De naam van de XSL stylesheet zonder bestandsnaam. Lengte maximaal 100 karakters.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String xslNaam;
        /// <summary>
        /// De schuldeiser in het geval van Stand Ontneming. Lengte maximaal 100 karakters.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// Dit veld word ook gebruikt in de teksten voor BBZ verstrekking.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String schNaam;

        /// <summary>
        /// het nummer bij de schuldeiser in het geval van Stand Ontneming (parameter-bericht). Lengte maximaal 50 karakters.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// Dit veld word ook gebruikt in de teksten voor BBZ verstrekking.
        /// de naam is .NET historische afgewijk van het overige veld omdat deze als Nr ipv Nummer gelabeld is in het toepassings profiel
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String schInsolventieNr;

        /// <summary>
        /// de datum ingegaan waarop de wsnp bij de schuldeiser in het geval van Stand Ontneming van toepassing is. 
        /// Formaat: yyyyMMdd, bijvoorbeeld: <c>19991231</c>
        /// -1 indien niet gebruikt.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// Dit veld word ook gebruikt in de teksten voor BBZ verstrekking.
        /// </summary>
        public int schDatumToepWsnp;

        /// <summary>
        /// toelichting bij de schuldeiser in het geval van Stand Ontneming (parameter-bericht). Lengte maximaal 255 karakters.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String schToelichting;

        /// <summary>
        /// De overige partij in het geval van Stand Ontneming. Lengte maximaal 100 karakters.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// Dit veld word ook gebruikt in de teksten voor BBZ verstrekking.
        /// <see cref="schNaam"/>
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String parNaam;

        /// <summary>
        /// het nummer bij de overige partij in het geval van Stand Ontneming (parameter-bericht). Lengte maximaal 50 karakters.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// Dit veld word ook gebruikt in de teksten voor BBZ verstrekking.
        /// <see cref="schInsolventieNr"/>
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String parInsolventieNr;

        /// <summary>
        /// de datum ingegaan waarop de wsnp bij de overige partij in het geval van Stand Ontneming van toepassing is. 
        /// Formaat: yyyyMMdd, bijvoorbeeld: <c>19991231</c>.
        /// -1 indien niet gebruikt.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// Dit veld word ook gebruikt in de teksten voor BBZ verstrekking.
        /// <see cref="schDatumToepWsnp"/>
        /// </summary>
        public int parDatumToepWsnp;

        /// <summary>
        /// toelichting bij de overige partij in het geval van Stand Ontneming (parameter-bericht). Lengte maximaal 255 karakters.
        /// Zonder Stand Ontneming Veld mag leeg gelaten worden.
        /// <see cref="schToelichting"/>
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String parToelichting;

        /// <summary>
        /// (Destijds) De ingangs datum van huidige berekening in formaat yyyyMMdd. 
        /// </summary>
        public int berGeldigVan;

        /// <summary>
        /// (Destijds) De einddatum van huidige berekening in formaat yyyyMMdd.
        /// </summary>
        public int berGeldigTem;

        /// <summary>
        /// De bestandsnaam van de XML uit bbz stream. Lengte maximaal 50 karakters.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String xmlNaam;

        /// <summary>
        /// Boolean waarde met aanduiding of de door de XML aangeleverde gegevens bij het uitvoeren van
        /// de berekeningen gebruikt moeten worden.
        /// </summary>
        public TJaNee xmlTonen;
        /// <summary>
        /// XML Metadata veld met de versie van de bron software vsl "v 0.0.0.0"
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String srcVersie;
        /// <summary>
        /// XML Metadata veld met de release van de bron software vsl "testing"
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String srcRelease;
    };
}
