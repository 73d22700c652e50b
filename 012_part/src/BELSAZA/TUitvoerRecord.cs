using System;
using System.Runtime.InteropServices;

namespace BELSAZA
{
    /// <summary>
    /// .NET versie van de TUitvoerRecord.
    /// Alle dubbele waarden worden als double weergegeven.
    /// Als geen waarde uit de berekening ingevuld kan worden wordt -1 getoond.
    /// Enums met waardes worden vertaald naar bijbehorende .NET Enums.
    /// De TVTLBExtra kan naar dezelfde wijze in Net gebruikt worden.
    /// <see cref="TVTLBExtra"/>
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("CCEB13AA-5681-4C9E-90B8-8AE03163618F")]
    public struct TUitvoerRecord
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
        /// Datum waarop de huidige Net plugin in gebruik is genomen
        /// Deze <see cref="berPlugInVersieMajor"/> wordt verhoogd bij een dergelijke wijziging.
        /// </summary>
        public int berPlugInIngangsDatum;
        /// <summary>
        /// De fout lijst van de berekening
        /// </summary>
        public int berFoutCode;
        /// <summary>
        /// Geeft aan welke berekeningsversie is gebruikt. bijvoorbeeld 20171 is het eerste versie van 2017.
        /// 20171 is een volledig standalone berekening. 
        /// Latere versies kunnen variabele bestaande regelingen hebben die bij vorige versies gebruikt zijn. 
        /// Nieuwe regelingen zijn alleen beschikbaar in de nieuwste versie.
        /// </summary>
        public int berGebruikteBerekeningsVersie;
        /// <summary>
        /// Datum van berekening. Bij wijziging in berekeningen veranderd deze datum.
        /// </summary>
        public int berGebruikteBerekeningsDatum;
        public int schLeeftijd;
        public int parLeeftijd;
        public int kndAantalInwonend;
        public int kndAantalOuder17VOO;
        public int kndAantalOuder17VOB;
        public int kndAantalOverige;
        public double inkSchWerk;
        public double inkSchVakantiegeld;
        public double inkSchOverige;
        public double inkSchHeffingskortingen;
        public double inkSchBelastingteruggaven;
        public double inkSchAlimentatie;
        public double inkSchTegemoetAutokosten;
        public double inkSchAndereInkomens;
        public double inkSchTotaalVoorRegeling;
        public double inkSchAftrekAuto;
        public double inkSchTotaalVoorVerdeling;
        public double inkParWerk;
        public double inkParVakantiegeld;
        public double inkParOverige;
        public double inkParHeffingskortingen;
        public double inkParBelastingteruggaven;
        public double inkParAlimentatie;
        public double inkParTegemoetAutokosten;
        public double inkParAndereInkomens;
        public double inkParTotaalVoorRegeling;
        public double inkParAftrekAuto;
        public double inkParTotaalVoorVerdeling;
        public double inkGezTotaalVoorRegeling;
        public double bvvSch90Bijstandsnorm;
        public double bvvSchAftrekInkPartner;
        public double bvvSchVerhogZKPremie;
        public double bvvSchVerhogZKToeslag;
        public double bvvSchVerhogZKNormPremie;
        public double bvvSchVerhogZKBijdrageAWBZ;
        public double bvvSchVerhogZKCorrectie;
        public double bvvSchVerhogWKHuur;
        public double bvvSchVerhogWKHypotheek;
        public double bvvSchVerhogWKServiceKosten;
        public double bvvSchVerhogWKEWOverig;
        public double bvvSchVerhogWKMinNormhuur;
        public double bvvSchVerhogWKHuurtoeslag;
        public double bvvSchVerhogWKCorrectie;
        public double bvvSchBeslagVrijeVoet;
        public double bvvSchBeslagVrijeVoetExVT;
        public double bvvPar90Bijstandsnorm;
        public double bvvParAftrekInkPartner;
        public double bvvParVerhogZKPremie;
        public double bvvParVerhogZKToeslag;
        public double bvvParVerhogZKNormPremie;
        public double bvvParVerhogZKBijdrageAWBZ;
        public double bvvParVerhogZKCorrectie;
        public double bvvParVerhogWKHuur;
        public double bvvParVerhogWKHypotheek;
        public double bvvParVerhogWKServiceKosten;
        public double bvvParVerhogWKEWOverig;
        public double bvvParVerhogWKMinNormhuur;
        public double bvvParVerhogWKHuurtoeslag;
        public double bvvParVerhogWKCorrectie;
        public double bvvParBeslagVrijeVoet;
        public double bvvParBeslagVrijeVoetExVT;
        public double bvvAlgMaxServiceKosten;
        public double nomSchReserveringstoeslag;
        public double nomSchArbeidstoeslag;
        public double nomSchWoonkostMaxHuurtoeslag;
        public double nomSchAutoReiskostForfait;
        public double nomSchAutoReiskostKmPerJaar;
        public double nomSchAutoReiskostAndere;
        public double nomSchKinderopvangTotaleKosten;
        public double nomSchKinderopvangCorrectie;
        public double nomSchStudieKostenTegemoetKinderen;
        public double nomSchStudieKostenTegemoetkoming;
        public double nomSchAlimentatieCorrectie;
        public double nomSchOverigeCorrecties;
        public double nomSchTotaleOverheveling;
        public double nomSchNominaalBedrag;
        public double nomParReserveringstoeslag;
        public double nomParArbeidstoeslag;
        public double nomParWoonkostMaxHuurtoeslag;
        public double nomParAutoReiskostForfait;
        public double nomParAutoReiskostKmPerJaar;
        public double nomParAutoReiskostAndere;
        public double nomParKinderopvangTotaleKosten;
        public double nomParKinderopvangCorrectie;
        public double nomParStudieKostenTegemoetKinderen;
        public double nomParStudieKostenTegemoetkoming;
        public double nomParAlimentatieCorrectie;
        public double nomParOverigeCorrecties;
        public double nomParTotaleOverheveling;
        public double nomParNominaalBedrag;
        public double belsazaSchBVVPlusNomBedrag;
        public double belsazaSchInhoudVakantieGeld;
        public double belsazaSchVrijTeLatenBedrag;
        public double belsazaSchBehoudenVakantieGeld;
        public double belsazaParBVVPlusNomBedrag;
        public double belsazaParInhoudVakantieGeld;
        public double belsazaParVrijTeLatenBedrag;
        public double belsazaParBehoudenVakantieGeld;
        public double inkSchUitkeringAOW;
        public double inkSchUitkeringWWB;
        public double inkSchUitkeringWAO;
        public double inkSchUitkeringOverig;
        public double inkSchAndereInkomensVT;
        public double inkSchUitkeringWW;
        public double inkSchUitkeringZW;
        public double inkSchPensioen;
        public double inkParUitkeringAOW;
        public double inkParUitkeringWWB;
        public double inkParUitkeringWAO;
        public double inkParUitkeringOverig;
        public double inkParAndereInkomensVT;
        public double inkParUitkeringWW;
        public double inkParUitkeringZW;
        public double inkParPensioen;
        public double inkSchTegemoetInwonenden;
        public double inkParTegemoetInwonenden;
        public double inkSchOnderverhuur;
        public double inkParOnderverhuur;
        public double nomSchKindBudgetMaximaal;
        public double nomSchKindBudgetOntvangen;
        public double nomSchKindBudgetCorrectie;
        public double nomParKindBudgetCorrectie;
        public double bvvSchVerhogWKEWWOZWaarde;
        public double bvvSchVerhogWKEWPercentage;
        public double bvvParVerhogWKEWWOZWaarde;
        public double bvvParVerhogWKEWPercentage;
        public double inkSchUitkeringANW;
        public double inkParUitkeringANW;
        public double nomSchZiektekostEigenRisicoVerplichtNw;
        public double nomParZiektekostEigenRisicoVerplichtNw;
        public double inkSchTotaalVoorRegelingExVT;
        public double inkParTotaalVoorRegelingExVT;
        public double inkGezTotaalVoorRegelingExVT;
        public double nomSchKinderOpvangTegemoetkoming;
        public double nomParKinderOpvangTegemoetkoming;
        public double inkSchStudiefinanciering;
        public double inkParStudiefinanciering;
        public double nomSchStudieKostenCorrectie;
        public double nomParStudieKostenCorrectie;
        public TSoortOnderwijs schStudiefinancieringsoort;
        public TSoortOnderwijs parStudiefinancieringsoort;
        public double nomSchWoonkostenOnderMinimum;
        public double nomParWoonkostenOnderMinimum;
        public double bvvSchTotaal;
        public double bvvParTotaal;
        public double nomAlgStudieKostenBasisCorrectie;
        public TJaNee nomAlgOverhevelingIndicatie;
        public int schHuwelijk;
        public double nomSchBeschermBudgetCorrectie;
        public double nomParBeschermBudgetCorrectie;
    }
}
