/*
 * Builds CountryFlag entries from a fixed table of three-letter codes paired with Portuguese
 * country names, one entry per row. The flag file name comes from the code, so the code is the
 * only link between an entry and its image.
 */
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;

namespace Application.Services
{
    /// <summary>
    /// Países pelos códigos de três letras dos comitês olímpicos nacionais; a bandeira é Resources/Flag/CODIGO.png.
    /// </summary>
    public static class CountryFlagService
    {
        /// <summary>
        /// Rows are sorted by code and no code repeats, so a code identifies one row. The codes are
        /// the Olympic committees' codes (GER, NED, SUI), not ISO 3166 alpha-3 codes (DEU, NLD,
        /// CHE), so lookups and flag image names must use this form. Because the names are in
        /// Portuguese, the table is not sorted by name: ("GER", "Alemanha") sits among the G codes.
        /// </summary>
        private static readonly (string Code, string Name)[] Countries =
        {
            ("AFG", "Afeganistão"), ("ALB", "Albânia"), ("ALG", "Argélia"), ("AND", "Andorra"), ("ANG", "Angola"),
            ("ANT", "Antígua e Barbuda"), ("ARG", "Argentina"), ("ARM", "Armênia"), ("ARU", "Aruba"),
            ("ASA", "Samoa Americana"), ("AUS", "Austrália"), ("AUT", "Áustria"), ("AZE", "Azerbaijão"),
            ("BAH", "Bahamas"), ("BAN", "Bangladesh"), ("BAR", "Barbados"), ("BDI", "Burundi"), ("BEL", "Bélgica"),
            ("BEN", "Benin"), ("BER", "Bermudas"), ("BHU", "Butão"), ("BIH", "Bósnia e Herzegovina"), ("BIZ", "Belize"),
            ("BLR", "Belarus"), ("BOL", "Bolívia"), ("BOT", "Botsuana"), ("BRA", "Brasil"), ("BRN", "Bahrein"),
            ("BRU", "Brunei"), ("BUL", "Bulgária"), ("BUR", "Burkina Faso"), ("CAF", "República Centro-Africana"),
            ("CAM", "Camboja"), ("CAN", "Canadá"), ("CAY", "Ilhas Cayman"), ("CGO", "Congo"), ("CHA", "Chade"),
            ("CHI", "Chile"), ("CHN", "China"), ("CIV", "Costa do Marfim"), ("CMR", "Camarões"),
            ("COD", "República Democrática do Congo"), ("COK", "Ilhas Cook"), ("COL", "Colômbia"), ("COM", "Comores"),
            ("CPV", "Cabo Verde"), ("CRC", "Costa Rica"), ("CRO", "Croácia"), ("CUB", "Cuba"), ("CYP", "Chipre"),
            ("CZE", "República Tcheca"), ("DEN", "Dinamarca"), ("DJI", "Djibuti"), ("DMA", "Dominica"),
            ("DOM", "República Dominicana"), ("ECU", "Equador"), ("EGY", "Egito"), ("ERI", "Eritreia"),
            ("ESA", "El Salvador"), ("ESP", "Espanha"), ("EST", "Estônia"), ("ETH", "Etiópia"), ("FIJ", "Fiji"),
            ("FIN", "Finlândia"), ("FRA", "França"), ("FSM", "Micronésia"), ("GAB", "Gabão"), ("GAM", "Gâmbia"),
            ("GBR", "Grã-Bretanha"), ("GBS", "Guiné-Bissau"), ("GEO", "Geórgia"), ("GEQ", "Guiné Equatorial"),
            ("GER", "Alemanha"), ("GHA", "Gana"), ("GRE", "Grécia"), ("GRN", "Granada"), ("GUA", "Guatemala"),
            ("GUI", "Guiné"), ("GUM", "Guam"), ("GUY", "Guiana"), ("HAI", "Haiti"), ("HKG", "Hong Kong"),
            ("HON", "Honduras"), ("HUN", "Hungria"), ("INA", "Indonésia"), ("IND", "Índia"), ("IRI", "Irã"),
            ("IRL", "Irlanda"), ("IRQ", "Iraque"), ("ISL", "Islândia"), ("ISR", "Israel"),
            ("ISV", "Ilhas Virgens Americanas"), ("ITA", "Itália"), ("IVB", "Ilhas Virgens Britânicas"),
            ("JAM", "Jamaica"), ("JOR", "Jordânia"), ("JPN", "Japão"), ("KAZ", "Cazaquistão"), ("KEN", "Quênia"),
            ("KGZ", "Quirguistão"), ("KIR", "Kiribati"), ("KOR", "Coreia do Sul"), ("KOS", "Kosovo"),
            ("KSA", "Arábia Saudita"), ("KUW", "Kuwait"), ("LAO", "Laos"), ("LAT", "Letônia"), ("LBA", "Líbia"),
            ("LBN", "Líbano"), ("LBR", "Libéria"), ("LCA", "Santa Lúcia"), ("LES", "Lesoto"), ("LIE", "Liechtenstein"),
            ("LTU", "Lituânia"), ("LUX", "Luxemburgo"), ("MAD", "Madagascar"), ("MAR", "Marrocos"), ("MAS", "Malásia"),
            ("MAW", "Malawi"), ("MDA", "Moldávia"), ("MDV", "Maldivas"), ("MEX", "México"), ("MGL", "Mongólia"),
            ("MHL", "Ilhas Marshall"), ("MKD", "Macedônia do Norte"), ("MLI", "Mali"), ("MLT", "Malta"),
            ("MNE", "Montenegro"), ("MON", "Mônaco"), ("MOZ", "Moçambique"), ("MRI", "Maurício"), ("MTN", "Mauritânia"),
            ("MYA", "Mianmar"), ("NAM", "Namíbia"), ("NCA", "Nicarágua"), ("NED", "Países Baixos"), ("NEP", "Nepal"),
            ("NGR", "Nigéria"), ("NIG", "Níger"), ("NOR", "Noruega"), ("NRU", "Nauru"), ("NZL", "Nova Zelândia"),
            ("OMA", "Omã"), ("PAK", "Paquistão"), ("PAN", "Panamá"), ("PAR", "Paraguai"), ("PER", "Peru"),
            ("PHI", "Filipinas"), ("PLE", "Palestina"), ("PLW", "Palau"), ("PNG", "Papua-Nova Guiné"),
            ("POL", "Polônia"), ("POR", "Portugal"), ("PRK", "Coreia do Norte"), ("PUR", "Porto Rico"),
            ("QAT", "Catar"), ("ROU", "Romênia"), ("RSA", "África do Sul"), ("RUS", "Rússia"), ("RWA", "Ruanda"),
            ("SAM", "Samoa"), ("SEN", "Senegal"), ("SEY", "Seicheles"), ("SGP", "Singapura"),
            ("SKN", "São Cristóvão e Névis"), ("SLE", "Serra Leoa"), ("SLO", "Eslovênia"), ("SMR", "San Marino"),
            ("SOL", "Ilhas Salomão"), ("SOM", "Somália"), ("SRB", "Sérvia"), ("SRI", "Sri Lanka"),
            ("SSD", "Sudão do Sul"), ("STP", "São Tomé e Príncipe"), ("SUD", "Sudão"), ("SUI", "Suíça"),
            ("SUR", "Suriname"), ("SVK", "Eslováquia"), ("SWE", "Suécia"), ("SWZ", "Essuatíni"), ("SYR", "Síria"),
            ("TAN", "Tanzânia"), ("TGA", "Tonga"), ("THA", "Tailândia"), ("TJK", "Tajiquistão"),
            ("TKM", "Turcomenistão"), ("TLS", "Timor-Leste"), ("TOG", "Togo"), ("TPE", "Taipé Chinesa"),
            ("TTO", "Trinidad e Tobago"), ("TUN", "Tunísia"), ("TUR", "Turquia"), ("TUV", "Tuvalu"),
            ("UAE", "Emirados Árabes Unidos"), ("UGA", "Uganda"), ("UKR", "Ucrânia"), ("URU", "Uruguai"),
            ("USA", "Estados Unidos"), ("UZB", "Uzbequistão"), ("VAN", "Vanuatu"), ("VEN", "Venezuela"),
            ("VIE", "Vietnã"), ("VIN", "São Vicente e Granadinas"), ("YEM", "Iêmen"), ("ZAM", "Zâmbia"),
            ("ZIM", "Zimbábue")
        };

        /// <summary>
        /// Each call builds new objects in table order, so a caller can change its list without
        /// affecting lists from other calls. ("BRA", "Brasil") becomes Code BRA, CountryName Brasil
        /// and FlagFileName BRA.png. Only the bare file name is set: no folder is added and nothing
        /// checks that the file exists.
        /// </summary>
        public static List<CountryFlag> GetAllCountries()
        {
            return Countries
                .Select(c => new CountryFlag { Code = c.Code, CountryName = c.Name, FlagFileName = c.Code + ".png" })
                .ToList();
        }
    }
}
