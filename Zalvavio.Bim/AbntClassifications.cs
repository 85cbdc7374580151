/*
 * Defines a fixed catalogue of classification codes as static read-only values, each pairing a
 * code string with a Portuguese description. It also groups them into lists and dictionaries that
 * other logic can search: setback exclusions, legal boundaries, non-storey spaces, parking kinds,
 * index exceptions and permeability. Everything is built once by static field initializers, which
 * run in declaration order, so each grouping collection sits below the entries it names. A code is
 * a two-letter prefix followed by six two-digit groups, and trailing 00 groups mark a broader
 * entry. For example, MS 15 00 00 00 00 00 sits above MS 15 11 00 00 00 00, which sits above MS 15
 * 11 13 00 00 00.
 */
using System.Collections.Generic;

namespace Zalvavio.Bim
{
    /// <summary>
    /// Value type pairing a code with a description. Every read of a static field or list element
    /// yields a copy, and members of the readonly fields below cannot be assigned. Equality is the
    /// default struct comparison over both Code and Description. So two entries that share a code
    /// but differ in description do not compare equal in List.Contains or Dictionary lookups by
    /// value. SideConfronting and TerrainSide are such a pair: their descriptions differ only in
    /// letter case.
    /// </summary>
    public struct Classifications
    {
        public string Description { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// Arguments come code first and description second, the reverse of the property order
        /// above. Swapping them at a call site would still compile but would put the description
        /// into Code.
        /// </summary>
        public Classifications(string code, string desc)
        {
            Description = desc;
            Code = code;
        }

        /// <summary>
        /// Returns only Code, so formatting or concatenating an entry drops the description.
        /// ProjectionArea, for example, prints as "MS 01 01 05 00 00 00".
        /// </summary>
        public override string ToString()
        {
            return Code;
        }
    }

    /// <summary>
    /// All members are static and are initialized together when the type is first used. An
    /// initializer that names a field declared further down sees that field at its default value,
    /// with null Code and Description. New entries must therefore be declared above every
    /// collection that lists them.
    /// </summary>
    public class ABNTClassifications
    {
        public static readonly Classifications FurnitureProducts;

        /// <summary>
        /// Uses the NE prefix, which no other entry in this catalogue uses, so its code cannot
        /// coincide with any catalogued entry.
        /// </summary>
        public static readonly Classifications MissingClassification = new Classifications("NE 00 00 00 00 00 00", "Test Missing Classification");

        // Classifications for IndexException
        //*****************************************************************
        //Mp - (Material Products) é classification para uso de materiais  MP 02 00 00 00 00 00  
        //*****************************************************************
        public static readonly Classifications BuiltAreaExceptionElement = new Classifications("MP 02 00 00 00 00 00", "Elemento excludente para cálculo do CA");

        //Mp - (Material Products) é classification para uso de materiais MP 03 00 00 00 00 00  
        //*****************************************************************
        public static readonly Classifications OccupationIndexExceptionElement = new Classifications("MP 03 00 00 00 00 00", "Elemento excludente para cálculo do IO");

        //Espacos - MS.. Sempre o que nao for do MS e nao for tratado como excessao do MP, é espaco e deverá ser exibido na planilha

        //(Base class) classification para uso de espaços  MS 01 00 00 00 00 00  
        //*****************************************************************
        public static readonly Classifications LegalClassificationSpaces = new Classifications("MS 01 00 00 00 00 00", "Espaço para classificação legal");

        //Espaços de classificação legal para elementos de exceção do cálculo de indíce de ocupacao de área construída  MS 01 02 00 00 00 00  
        //*****************************************************************
        public static readonly Classifications OccupationIndexException = new Classifications("MS 01 02 00 00 00 00", "Exceção para cálculo do índice de ocupação");

        //(Base class) classification para uso de espaços de exceção para cálculo do recuo   MP 01 00 00 00 00 00
        //*****************************************************************
        public static readonly Classifications SetBackExclusion = new Classifications("MP 01 00 00 00 00 00", "Elemento excludente para cálculo do Recuo");
        /// <summary>
        /// ProjectionArea, CommonUseArea and the covered vehicle area all sit in the MS 01 01
        /// branch under LegalClassificationSpaces. SideConfronting and BackConfronting further down
        /// also sit in this branch.
        /// </summary>
        public static readonly Classifications ProjectionArea = new Classifications("MS 01 01 05 00 00 00", "Área de projeção");
        public static readonly Classifications CommonUseArea = new Classifications("MS 01 01 06 00 00 00", "Área de uso comum");
        /// <summary>
        /// Shares the MS 01 01 08 groups with BackConfronting and nests one level below it. A
        /// prefix test on "MS 01 01 08" would therefore match both entries.
        /// </summary>
        public static readonly Classifications CoveredAreasForVehicleCirculationManeuveringAndParking = new Classifications("MS 01 01 08 03 00 00", "Áreas Cobertas Destinadas à Circulação, Manobra e Estacionamento de Veículos");
        /// <summary>
        /// External and internal parking circulation differ only in the second group (11 versus
        /// 12). LoadingAndUnloadingArea sits in the same MS 11 12 branch as the internal one.
        /// </summary>
        public static readonly Classifications RampAndCirculationParkingAreaExternal = new Classifications("MS 11 11 01 00 00 00", "Rampa e Circulação de Estacionamento Externo");
        public static readonly Classifications RampAndCirculationParkingAreaInternal = new Classifications("MS 11 12 01 00 00 00", "Rampa e Circulação de Estacionamento Interno");
        public static readonly Classifications LoadingAndUnloadingArea = new Classifications("MS 11 12 05 00 00 00", "Área de Carga e Descarga");
        //Vagas de Estacionamento - MS 11 12 08 03 00 00
        //*****************************************************************
        public static readonly Classifications ParkingSpace = new Classifications("MS 11 12 08 03 00 00", "Vaga de Estacionamento");
        /// <summary>
        /// Blocked and free parking spaces use MS 09 codes outside the MS 11 12 08 parking branch,
        /// so a prefix test on that branch alone would miss them. The ParkingSpaces dictionary
        /// lists them explicitly by name next to the other parking kinds.
        /// </summary>
        public static readonly Classifications BlockedParkingSpace = new Classifications("MS 09 01 00 00 00 00", "Vaga Presa");
        public static readonly Classifications FreeParkingSpace = new Classifications("MS 09 02 00 00 00 00", "Vaga Solta");
        /// <summary>
        /// The special parking kinds nest one level below ParkingSpace's MS 11 12 08 branch on odd
        /// numbers 05 to 13. ParkingSpace itself takes 03 in that same group.
        /// </summary>
        public static readonly Classifications PCD = new Classifications("MS 11 12 08 05 00 00", "PCD");
        public static readonly Classifications Bicycles = new Classifications("MS 11 12 08 07 00 00", "Bicicletas");
        public static readonly Classifications Seniors = new Classifications("MS 11 12 08 09 00 00", "Idosos");
        public static readonly Classifications Motorcycles = new Classifications("MS 11 12 08 11 00 00", "Motocicletas");
        /// <summary>
        /// ParkingSpacesToValidateLength holds only four kinds: ParkingSpace, PCD, Seniors and
        /// ElectricalVehicles. Bicycles, motorcycles, blocked and free spaces are left out of it
        /// but remain in the ParkingSpaces dictionary.
        /// </summary>
        public static readonly Classifications ElectricalVehicles = new Classifications("MS 11 12 08 13 00 00", "Veículos Elétricos");
        public static readonly Classifications TechnicalAndFunctionalSpaces = new Classifications("MS 13 00 00 00 00 00", "Espaços técnicos e funcionais");
        public static readonly Classifications TechnicalAreasOfCommonOrSpecializedUse = new Classifications("MS 13 11 00 00 00 00", "Áreas Técnicas de Uso Comum ou Especializado");
        /// <summary>
        /// The vertical infrastructure branch MS 13 13 nests three levels deep.
        /// MechanicalCirculation is MS 13 13 05, and ElevatorMachineHouse and
        /// VerticalCirculationAreaOfCommonUse sit below it at 11 and 13.
        /// </summary>
        public static readonly Classifications VerticalInfrastructure_ServiceSpace_Unoccupied = new Classifications("MS 13 13 00 00 00 00", "Espaço Vertical de Infraestrutura/Serviço, Não Ocupado");
        public static readonly Classifications MechanicalCirculation = new Classifications("MS 13 13 05 00 00 00", "Circulação Mecânica");
        public static readonly Classifications ElevatorMachineHouse = new Classifications("MS 13 13 05 11 00 00", "Casa de Máquinas do Elevador");
        public static readonly Classifications PrivateDepositAreaUpTo5M = new Classifications("MS 13 15 00 00 00 00", "Área de Depósitos Privativos até 5m²");
        public static readonly Classifications GardensAndPlantersArea = new Classifications("MS 13 17 00 00 00 00", "Área de Jardins e Jardineiras");
        public static readonly Classifications ControlRoom = new Classifications("MS 13 19 00 00 00 00", "Sala de Controle");
        public static readonly Classifications TicketOffice_Ordinances_Guardhouse = new Classifications("MS 13 19 13 00 00 00", "Área de Bilheterias / Portarias / Guarita");
        public static readonly Classifications TopFloor = new Classifications("MS 13 32 00 00 00 00", "Cobertura");
        //Espaços de Circulação - MS 15
        //*****************************************************************
        public static readonly Classifications CirculationSpaces = new Classifications("MS 15 00 00 00 00 00", "Espaços de Circulação");
        public static readonly Classifications PrimaryCirculationSpaces = new Classifications("MS 15 11 00 00 00 00", "Espaços de Circulação Primária");
        public static readonly Classifications CirculationSpace = new Classifications("MS 15 11 13 00 00 00", "Espaço de Circulação");
        /// <summary>
        /// Although declared among the MS 15 circulation entries, this code lies in the MS 13 13 05
        /// technical branch. Grouping by code prefix therefore places it with
        /// MechanicalCirculation, not with the circulation spaces around it.
        /// </summary>
        public static readonly Classifications VerticalCirculationAreaOfCommonUse = new Classifications("MS 13 13 05 13 00 00", "Área de Circulação Vertical de Uso Comum");
        public static readonly Classifications CommonHorizontalCirculation = new Classifications("MS 15 11 15 00 00 00", "Área de Circulação Horizontal de Uso Comum");
        public static readonly Classifications TransitoryCirculationSpaces = new Classifications("MS 15 13 00 00 00 00", "Espaços de Circulação Transitória");
        public static readonly Classifications AccessHallAndElevatorsHall = new Classifications("MS 15 13 13 00 00 00", "Hall de Acesso e Hall de Elevadores");
        /// <summary>
        /// Carries the MC prefix while its neighbours are MS, so a prefix test on "MS 15" does not
        /// match it.
        /// </summary>
        public static readonly Classifications EntranceHall = new Classifications("MC 16 13 19 00 00 00", "Hall de Entrada");

        //Áreas Residenciais  - MS 51 00 00 00 00 00
        //*****************************************************************
        public static readonly Classifications Residence = new Classifications("MS 51 00 00 00 00 00", "Áreas Residenciais");
        /// <summary>
        /// Balconies is listed in both ExceptionSpaces and DontExpandSpaces, so it takes part in
        /// both groupings.
        /// </summary>
        public static readonly Classifications Balconies = new Classifications("MS 51 01 00 00 00 00", "Varandas");

        //Espaços Inteiramente Confinados - MS 72 00 00 00 00 00
        //*****************************************************************
        public static readonly Classifications EntirelyConfinedSpaces = new Classifications("MS 72 00 00 00 00 00", "Espaços inteiramente confinados");
        /// <summary>
        /// Uses the ME prefix although it is declared among the MS 72 space entries. A test on the
        /// "MS 72" prefix does not include it.
        /// </summary>
        public static readonly Classifications PBZPA = new Classifications("ME 72 14 10 00 00 00", "PBZPA");
        /// <summary>
        /// OtherCoveredSpaces further down holds this same code with a different description. Both
        /// format to the same text, yet under default struct equality they are distinct values.
        /// </summary>
        public static readonly Classifications DiscoveredSpaces = new Classifications("MS 82 00 00 00 00 00", "Espaços Descobertos");
        public static readonly Classifications Runway = new Classifications("MS 82 11 00 00 00 00", "Rotas");
        public static readonly Classifications StreetAlternativeAvenue = new Classifications("MS 82 11 17 00 00 00", "Rua (Termos alternativos  Avenida)");

        //Espaço legais não contabilizados no memorial _ tratado como confronting
        //*****************************************************************
        //Limites de propriedades - MS 92 11 00 00 00 00 Lot, Property, Land, WaterCourse, GreenArea...
        //*****************************************************************
        public static readonly Classifications DesignationsOfLegalAndGeopoliticalSpaces = new Classifications("MS 92 00 00 00 00 00", "Designações de Espaços Legais e Geopolíticos");
        /// <summary>
        /// Parent of every MS 92 11 entry below. Confrontings lists this parent and all thirteen
        /// children one by one, so membership there does not rely on prefix matching.
        /// </summary>
        public static readonly Classifications PropertyLimits = new Classifications("MS 92 11 00 00 00 00", "Limites da Propriedade");
        public static readonly Classifications Lot = new Classifications("MS 92 11 11 00 00 00", "Lote");
        public static readonly Classifications Property = new Classifications("MS 92 11 14 00 00 00", "Propriedade");
        public static readonly Classifications Land = new Classifications("MS 92 11 17 00 00 00", "Gleba");
        public static readonly Classifications WaterCourse = new Classifications("MS 92 11 20 00 00 00", "Curso Hídrico");
        public static readonly Classifications GreenAreaForParcelingOrIntegralUrbanization = new Classifications("MS 92 11 23 00 00 00", "Área verde de parcelamento ou de urbanização integrada");
        public static readonly Classifications InstitutionalSubdivisionOrIntegratedUrbanizationArea = new Classifications("MS 92 11 26 00 00 00", "Área institucional de parcelamento ou de urbanização integrada");
        public static readonly Classifications ARP = new Classifications("MS 92 11 29 00 00 00", "Área reservada ao proprietário (ARP)");
        public static readonly Classifications Hillside = new Classifications("MS 92 11 32 00 00 00", "Encosta");
        public static readonly Classifications APP = new Classifications("MS 92 11 35 00 00 00", "Área de Preservação Permanente (APP)");
        public static readonly Classifications Villainage = new Classifications("MS 92 11 38 00 00 00", "Servidão");
        public static readonly Classifications RemainingAreaOfTheRoadSystem = new Classifications("MS 92 11 41 00 00 00", "Área remanescente do sistema viário");
        public static readonly Classifications Glacis = new Classifications("MS 92 11 44 00 00 00", "Talude");
        /// <summary>
        /// Takes group 99 in the MS 92 11 branch, leaving the numbers between 44 and 99 unused by
        /// any entry here.
        /// </summary>
        public static readonly Classifications OtherPropertyLimits = new Classifications("MS 92 11 99 00 00 00", "Outros Limites de Propriedades");

        //Base PositioningClassifications for RecuoFrontal/Posteriror/Lateral
        //*****************************************************************
        public static readonly Classifications SideConfronting = new Classifications("MS 01 01 07 00 00 00", "Lateral do terreno");
        /// <summary>
        /// SideConfronting and BackConfronting make up ConfrontingPositionings. TerrainSide and
        /// TerrainBack below repeat their two codes with capitalised descriptions.
        /// </summary>
        public static readonly Classifications BackConfronting = new Classifications("MS 01 01 08 00 00 00", "Fundo do terreno");

        //Confronts - Espaços Associados ao Edifício 
        //*************************************************************
        public static readonly Classifications BuildingAssociatedSpaces = new Classifications("MS 55 00 00 00 00 00", "Espaços Associados ao Edifício");
        public static readonly Classifications PedestrianCrossingSpaces = new Classifications("MS 55 25 00 00 00 00", "Espaços de Passagem de Pedestre");
        public static readonly Classifications RainwaterReservoir = new Classifications("MS 55 25 22 00 00 00", "Reservatório de Água Pluvial");
        /// <summary>
        /// Holds the same code as Residence but a different description. ToString gives identical
        /// text for both, while default equality keeps them apart.
        /// </summary>
        public static readonly Classifications HousingUnits = new Classifications("MS 51 00 00 00 00 00", "Unidades Habitacionais"); //Classificacao de espaco para unidade de apatamento
        /// <summary>
        /// FireControlCenter and GasRoom sit in the MS 13 technical branch. Only GasRoom is listed
        /// in ExceptionSpaces.
        /// </summary>
        public static readonly Classifications FireControlCenter = new Classifications("MS 13 13 11 00 00 00", "Centro de Controle de Incêndio");
        public static readonly Classifications GasRoom = new Classifications("MS 13 19 19 00 00 00", "Sala de Gás");

        //Java Menu CLassification
        //*****************************************************************
        public static readonly Classifications TerrainSide = new Classifications("MS 01 01 07 00 00 00", "Lateral do Terreno");
        /// <summary>
        /// Same code as BackConfronting with "Terreno" capitalised in the description. The two
        /// therefore print alike but are not equal, and only BackConfronting belongs to
        /// ConfrontingPositionings.
        /// </summary>
        public static readonly Classifications TerrainBack = new Classifications("MS 01 01 08 00 00 00", "Fundo do Terreno");

        //Area Utilizavel de pedestres
        //*****************************************************************
        public static readonly Classifications TerrainUsableArea = new Classifications("MS 14 00 00 00 00 00", "Área Utilizável para Pedestres");

        //Classification for Solid Waste and Gate
        //*****************************************************************
        public static readonly Classifications ProductsRelatedToSoilAndOutdoorAreas = new Classifications("MC 01 00 00 00 00 00", "Produtos relacionados ao solo e áreas externas");
        public static readonly Classifications PlaceBarrierProduct = new Classifications("MC 01 08 00 00 00 00", "Produto de barreira do lugar");
        /// <summary>
        /// Nests two levels below ProductsRelatedToSoilAndOutdoorAreas: MC 01, then
        /// PlaceBarrierProduct MC 01 08, then Gate MC 01 08 03.
        /// </summary>
        public static readonly Classifications Gate = new Classifications("MC 01 08 03 00 00 00", "Portão");

        public static readonly Classifications ProductsForStructure_SealingAndCovering = new Classifications("MC 02 00 00 00 00 00", "Produtos para estrutura, vedação e cobertura");
        public static readonly Classifications CoveringAndRoof = new Classifications("MC 02 15 00 00 00 00", "Cobertura e telhado");
        public static readonly Classifications OpeningAndClosingSpanProducts = new Classifications("MC 04 00 00 00 00 00", "Produtos de abertura e fechamento de vão");
        public static readonly Classifications Door = new Classifications("MC 04 01 00 00 00 00", "Porta"); //Porta
        public static readonly Classifications MetalDoor = new Classifications("MC 04 01 02 00 00 00", "Porta metálica"); //Porta - Metalica
        /// <summary>
        /// Doors nest four levels deep. The chain runs from OpeningAndClosingSpanProducts MC 04 to
        /// Door MC 04 01, then MetalDoor MC 04 01 02, then this aluminium door MC 04 01 02 13. The
        /// wooden doors follow the same pattern under MC 04 01 03.
        /// </summary>
        public static readonly Classifications AluminumDoor = new Classifications("MC 04 01 02 13 00 00", "Porta de alumínio"); //Porta - Metalica de Alumínio
        public static readonly Classifications WoodenDoor = new Classifications("MC 04 01 03 00 00 00", "Porta de madeira");//Porta de Madeira
        public static readonly Classifications OpeningWoodenDoor = new Classifications("MC 04 01 03 13 00 00", "Porta de madeira de abrir");
        public static readonly Classifications Window = new Classifications("MC 04 02 00 00 00 00", "Janela");

        //Classification for Solid Waste Tank
        //*****************************************************************
        public static readonly Classifications SpecializedProducts = new Classifications("MC 05 00 00 00 00 00", "Produtos especializados");
        public static readonly Classifications PestControlDevice = new Classifications("MC 05 08 00 00 00 00", "Dispositivo para controle de pragas");
        public static readonly Classifications InsectControlDevice = new Classifications("MC 05 08 02 00 00 00", "Dispositivo de controle de inseto");
        /// <summary>
        /// Screen closes a four-level chain: SpecializedProducts MC 05, PestControlDevice 08,
        /// InsectControlDevice 02, then 15.
        /// </summary>
        public static readonly Classifications Screen = new Classifications("MC 05 08 02 15 00 00", "Tela");

        //Equipamento e Mobiliário de Uso Comum
        //*****************************************************************
        public static readonly Classifications AccessoriesAndEquipment = new Classifications("MC 06 00 00 00 00 00", "Produtos de mobiliário, acessório e equipamento");
        public static readonly Classifications SportsAndRecreationEquipment = new Classifications("MC 06 01 00 00 00 00", "Equipamento desportivo e para recreação");
        /// <summary>
        /// Pool's code skips a level, because no entry here holds the intermediate MC 06 01 06 00
        /// 00 00.
        /// </summary>
        public static readonly Classifications Pool = new Classifications("MC 06 01 06 15 00 00", "Piscina");

        //*****************************************************************
        public static readonly Classifications InfrastructureAndMobilityProducts = new Classifications("MC 15 00 00 00 00 00", "Produtos de infraestrutura e mobilidade");
        public static readonly Classifications ShipbuildingAndSeaways = new Classifications("MC 15 06 00 00 00 00", "Construções navais e de vias marítimas");
        public static readonly Classifications WaterFlowControl = new Classifications("MC 15 06 02 00 00 00", "Controle de fluxo de água");
        /// <summary>
        /// Reservoir (MC prefix) and RainwaterReservoir (MS prefix) are unrelated by code. Only
        /// RainwaterReservoir is listed in ExceptionSpaces.
        /// </summary>
        public static readonly Classifications Reservoir = new Classifications("MC 15 06 02 11 00 00", "Reservatório");

        //Base Classification for starts with ME. it's slab
        //*****************************************************************
        public static readonly Classifications Substructure = new Classifications("ME 01 00 00 00 00 00", "Subestrutura");
        public static readonly Classifications Foundations = new Classifications("ME 01 10 00 00 00 00", "Fundações");
        public static readonly Classifications StandardFoundations = new Classifications("ME 01 10 10 00 00 00", "Fundações padrão");
        public static readonly Classifications FoundationPillars = new Classifications("ME 01 10 10 30 00 00", "Pilares de fundação");
        public static readonly Classifications FoundationSlabs = new Classifications("ME 01 40 00 00 00 00", "Lajes de fundação");
        /// <summary>
        /// The foundation entries nest under Substructure ME 01. Pillars sit under
        /// StandardFoundations, and the structural slabs sit under FoundationSlabs at group 40.
        /// </summary>
        public static readonly Classifications StructuralFoundationSlabs = new Classifications("ME 01 40 20 00 00 00", "Lajes estruturais de fundação");

        public static readonly Classifications WrapStructure = new Classifications("ME 02 00 00 00 00 00", "Estrutura envoltória");
        public static readonly Classifications Superstructure = new Classifications("ME 02 10 00 00 00 00", "Superestrutura");
        public static readonly Classifications FloorConstruction = new Classifications("ME 02 10 10 00 00 00", "Construção de Piso");
        public static readonly Classifications DeckFloors_SlabsAndRoofs = new Classifications("ME 02 10 10 20 00 00", "Pisos de deques, Lajes e Coberturas");
        /// <summary>
        /// Ramps is the only ME element code in the ExceptionSpaces dictionary, whose other twelve
        /// entries are MS space codes. That dictionary's keys are spelled like the field names. A
        /// repeated key would make its initializer throw and fail type initialization.
        /// </summary>
        public static readonly Classifications Ramps = new Classifications("ME 02 10 10 50 00 00", "Rampas");
        public static readonly Classifications ComplementaryFloorBuildingComponents = new Classifications("ME 02 10 10 90 00 00", "Componentes Complementares de Construção de Pisos");
        /// <summary>
        /// Stairs takes group 80 directly under Superstructure, alongside FloorConstruction at 10,
        /// rather than under the floor branch.
        /// </summary>
        public static readonly Classifications Stairs = new Classifications("ME 02 10 80 00 00 00", "Escadas");

        //Wall - <edificio> - <nome:numero>
        //*****************************************************************
        public static readonly Classifications VerticalExternalClosures = new Classifications("ME 02 20 00 00 00 00", "Fechamentos externos verticais");
        public static readonly Classifications ExternalWall = new Classifications("ME 02 20 10 00 00 00", "Parede externa");
        public static readonly Classifications Platiband = new Classifications("ME 02 20 10 70 00 00", "Platibanda");
        /// <summary>
        /// InnerWall shares the ME 02 20 parent with ExternalWall even though that parent is
        /// described as external closures. Platiband nests below ExternalWall at group 70.
        /// </summary>
        public static readonly Classifications InnerWall = new Classifications("ME 02 20 20 00 00 00", "Parede interna");
        public static readonly Classifications SpecialConstructionAndDemolition = new Classifications("ME 06 00 00 00 00 00", "Construção Especial e Demolição");

        // Testada principal e items complementantes - lote
        //*****************************************************************
        public static readonly Classifications SpecialConstruction = new Classifications("ME 06 10 00 00 00 00", "Construção Especial");
        public static readonly Classifications SpecialBuildingComponents = new Classifications("ME 06 10 50 00 00 00", "Componentes de Edificações Especiais");
        /// <summary>
        /// Sits four levels under SpecialConstructionAndDemolition, in the chain ME 06, ME 06 10,
        /// ME 06 10 50, then 80.
        /// </summary>
        public static readonly Classifications TestedSealingElement = new Classifications("ME 06 10 50 80 00 00", "Elemento de Vedação da Testada");
        /// <summary>
        /// Declared among ME entries but carries an MC code. It is paired with the MP
        /// SetBackExclusion in the SetBackExclusions list.
        /// </summary>
        public static readonly Classifications ClosingSealingElement = new Classifications("MC 02 09 00 00 00 00", "Elemento de fechamento para Limite de Vedação");

        //Canteiro de obras
        //*****************************************************************
        public static readonly Classifications ConstructionSite = new Classifications("ME 07 00 00 00 00 00", "Canteiro de Obras");
        public static readonly Classifications LandPreparation = new Classifications("ME 07 10 00 00 00 00", "Preparação do Terreno");
        public static readonly Classifications ContaminatedAreaRemediation = new Classifications("ME 07 10 50 00 00 00", "Remediação de Área Contaminada");
        public static readonly Classifications GroundContainment = new Classifications("ME 07 10 50 40 00 00", "Contenção do terreno");
        public static readonly Classifications ImprovementsToTheConstructionSite = new Classifications("ME 07 20 00 00 00 00", "Benfeitorias do Canteiro da Obra");
        public static readonly Classifications SquaresAndSidewalks = new Classifications("ME 07 20 30 00 00 00", "Praças e calçadas");
        /// <summary>
        /// SidewalkPaving appears in three groupings: OutsideStoreys, Frontlets and
        /// NonStoreySpaces.
        /// </summary>
        public static readonly Classifications SidewalkPaving = new Classifications("ME 07 20 30 10 00 00", "Pavimentação de Calçadas");

        /// <summary>
        /// Sidewalk is an MS space code under the MS 82 branch. SidewalkPaving and
        /// SquaresAndSidewalks above are ME element codes, so the three do not share a prefix.
        /// </summary>
        public static readonly Classifications Sidewalk = new Classifications("MS 82 09 00 00 00 00", "Calçada");
        /// <summary>
        /// Paired with SidewalkPaving in the Frontlets list.
        /// </summary>
        public static readonly Classifications MainBuildingAccess = new Classifications("MC 13 09 00 00 00 00", "Acesso Principal da Edificação"); //Classificação de porta
        public static readonly Classifications RunwayPaving = new Classifications("ME 07 20 30 20 00 00", "Pavimentação de Pistas");
        /// <summary>
        /// FieldTested, RunwayPaving and SidewalkPaving are siblings under SquaresAndSidewalks ME
        /// 07 20 30, on groups 50, 20 and 10.
        /// </summary>
        public static readonly Classifications FieldTested = new Classifications("ME 07 20 30 50 00 00", "Testada do Terreno");
        public static readonly Classifications Landscaping = new Classifications("ME 07 20 80 00 00 00", "Paisagismo");
        public static readonly Classifications GrassAndGrass = new Classifications("ME 07 20 80 20 00 00", "Grama e Relva");
        public static readonly Classifications Floors = new Classifications("MS 72 14 00 00 00 00", "Pavimentos");
        public static readonly Classifications TechnicalSpaces = new Classifications("MS 72 24 00 00 00 00", "Espaços Técnicos");
        /// <summary>
        /// Uses the ME prefix even though its remaining groups continue TechnicalSpaces' MS 72 24
        /// branch. An MS prefix test therefore does not reach it.
        /// </summary>
        public static readonly Classifications GroundFloor = new Classifications("ME 72 24 18 00 00 00", "Pavimento Térreo");
        /// <summary>
        /// Holds the same code as DiscoveredSpaces above with a different description, so the two
        /// print alike but are not equal.
        /// </summary>
        public static readonly Classifications OtherCoveredSpaces = new Classifications("MS 82 00 00 00 00 00", "Outros Espaços Cobertos");//Classificação de Espaço descoberto
        public static readonly Classifications OtherRoutes = new Classifications("MS 82 14 00 00 00 00", "Outras Rotas");
        /// <summary>
        /// Continues OtherRoutes' 82 14 groups under an ME prefix with 99 in the third group.
        /// </summary>
        public static readonly Classifications Covering = new Classifications("ME 82 14 99 00 00 00", "Cobertura");

        /// <summary>
        /// The three permeability floors nest under FloorConstruction ME 02 10 10 on groups 05, 07
        /// and 09. They are siblings of DeckFloors_SlabsAndRoofs at 20.
        /// </summary>
        public static readonly Classifications NonPermeableFloor = new Classifications("ME 02 10 10 05 00 00", "Piso Impermeável");
        public static readonly Classifications SemiPermeableFloor = new Classifications("ME 02 10 10 07 00 00", "Piso Semipermeável");
        public static readonly Classifications FullSemiPermeableFloor = new Classifications("ME 02 10 10 09 00 00", "Piso Semipermeável 100% Permeável");

        /// <summary>
        /// Mixes an MP entry with an MC entry, so no single code prefix reproduces this set.
        /// </summary>
        public static readonly List<Classifications> SetBackExclusions = new List<Classifications>
        {
            SetBackExclusion, ClosingSealingElement
        };

        /// <summary>
        /// Holds the two ME 07 20 30 paving entries but not their parent SquaresAndSidewalks or the
        /// sibling FieldTested.
        /// </summary>
        public static readonly List<Classifications> OutsideStoreys = new List<Classifications>
        {
            RunwayPaving, SidewalkPaving

        };

        /// <summary>
        /// SidewalkPaving is in both this list and OutsideStoreys, so an entry can sit in several
        /// groupings at once.
        /// </summary>
        public static readonly List<Classifications> Frontlets = new List<Classifications>
        {
            SidewalkPaving,

            MainBuildingAccess
        };

        //Classifications of Not Considered Storey Properties
        //*****************************************************************
        public static readonly List<Classifications> Confrontings = new List<Classifications>
        {

            //Classifications of Legal Boundaries
            //*****************************************************************
            Lot, Property, Land, WaterCourse, GreenAreaForParcelingOrIntegralUrbanization,
            InstitutionalSubdivisionOrIntegratedUrbanizationArea, ARP,
            Hillside, APP, Villainage, RemainingAreaOfTheRoadSystem,
            Glacis, OtherPropertyLimits, PropertyLimits
        };

        /// <summary>
        /// The List constructor copies Confrontings, then the initializer appends six entries,
        /// giving 14 + 6 = 20 items. Confrontings itself stays at 14 because it is a separate list.
        /// Confrontings must stay declared above this line. Otherwise it would still be null here,
        /// the constructor would throw ArgumentNullException, and the type would fail to initialize
        /// on first use.
        /// </summary>
        public static readonly List<Classifications> NonStoreySpaces = new List<Classifications>(Confrontings)
        {
            StreetAlternativeAvenue,
            DesignationsOfLegalAndGeopoliticalSpaces, //add for property class
            Runway,
            SquaresAndSidewalks, SidewalkPaving, Sidewalk
        };
        
        // PositioningClassifications for RecuoFrontal/Posteriror/Lateral
        //*****************************************************************
        public static readonly List<Classifications> ConfrontingPositionings = new List<Classifications>
        {
            SideConfronting,
            BackConfronting
        };

        //Parking Spaces
        //*****************************************************************
        public static readonly Dictionary<string, Classifications> ParkingSpaces = new Dictionary<string, Classifications>
        {
            { "ParkingSpace", ParkingSpace },
            { "PCD", PCD },
            { "Seniors", Seniors },
            { "Bicycles", Bicycles },
            { "Motorcycles", Motorcycles },
            { "ElectricalVehicles", ElectricalVehicles },
            { "BlockedParkingSpace", BlockedParkingSpace },
            { "FreeParkingSpace", FreeParkingSpace }
        };

        //Parking Spaces Length
        //*****************************************************************
        public static readonly List<Classifications> ParkingSpacesToValidateLength = new List<Classifications>
        {
            ParkingSpace,
            PCD,
            Seniors,
            ElectricalVehicles
        };

        //Exceptions of Indexes (Built Area and Occupation Rate) - Confronts
        //*****************************************************************
        public static readonly Dictionary<string, Classifications> ExceptionSpaces = new Dictionary<string, Classifications>
        {
            { "CommonUseArea", CommonUseArea },
            { "CoveredAreasForVehicleCirculationManeuveringAndParking", CoveredAreasForVehicleCirculationManeuveringAndParking },
            { "TechnicalAreasOfCommonOrSpecializedUse", TechnicalAreasOfCommonOrSpecializedUse },
            { "GasRoom", GasRoom },
            { "VerticalCirculationAreaOfCommonUse", VerticalCirculationAreaOfCommonUse },
            { "TicketOffice_Ordinances_Guardhouse", TicketOffice_Ordinances_Guardhouse },
            { "PrivateDepositAreaUpTo5M", PrivateDepositAreaUpTo5M },
            { "GardensAndPlantersArea", GardensAndPlantersArea },
            { "CommonHorizontalCirculation", CommonHorizontalCirculation },
            { "AccessHallAndElevatorsHall", AccessHallAndElevatorsHall },
            { "Balconies", Balconies },
            { "Ramps", Ramps },
            { "RainwaterReservoir", RainwaterReservoir },
        };

        //No expand area for planilha
        //*****************************************************************
        public static readonly List<Classifications> DontExpandSpaces = new List<Classifications>
        {
            Balconies,
            TerrainUsableArea
        };

        //Permeabilidade 
        //*****************************************************************
        public static readonly List<Classifications> SemiPermeableProducts = new List<Classifications>
        {
            SemiPermeableFloor, FullSemiPermeableFloor
        };

        /// <summary>
        /// FullSemiPermeableFloor is counted with SemiPermeableFloor in SemiPermeableProducts, so
        /// this list holds only the single impermeable floor. The readonly modifier fixes only the
        /// list reference: its contents can still be changed at run time.
        /// </summary>
        public static readonly List<Classifications> NonPermeableProducts = new List<Classifications>
        {
            NonPermeableFloor
        };
    }
}
