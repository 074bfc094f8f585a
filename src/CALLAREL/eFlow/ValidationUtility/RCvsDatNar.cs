/*
 * Cross-checks a birth date, given as day, month and year strings, against a six-character code
 * held in rodcis, where '*' marks a character that could not be read. It also fills unread
 * characters of one from the other. The date is mirrored into datNarReverseCoup in the same
 * year-month-day order as the code, so the two arrays can be compared position by position. A
 * caller sets the sex with setPohlavi, runs Kontrola for the format checks and SetValues for the
 * cross-check, then reads CanSet or CanChange. It may then call OpravRC or OpravDatNar repeatedly
 * and finally reads the results through the getters.
 */
using System;
using System.Linq;
using System.Text;
using TiS.Core.eFlowAPI;

namespace CALLAREL.eFlow.ValidationUtility
{
    class RCvsDatNar
    {
        /// <summary>
        /// Holds the first two year characters, which the cross-check never touches. GetDatNarRok
        /// puts them back in front of the year.
        /// </summary>
        private String datNarLong = "";
        /// <summary>
        /// datum narozeni "pozpatku" kvuli kontrole
        /// </summary>
        private char[] datNarReverseCoup = new char[6];
        /// <summary>
        /// Set by SetValues when the day or month was given as one character, so the getters return
        /// the same width. For example, day "5" comes back as "5" rather than "05".
        /// </summary>
        private bool datNarDenShort = false;
        private bool datNarMesShort = false;

        #region rodné číslo - rozdělení na pole charů, ze kterých je lehčí dělat kontroly
        /// <summary>
        /// Filled by SetValues from the code string, and until then it holds six default
        /// characters. Positions 0-1 are year and 4-5 day. Position 2 is the month tens digit, plus
        /// 5 when pohlavi is 2, and position 3 is the month units digit.
        /// </summary>
        private char[] rodcis = new char[6];
        #endregion

        /// <summary>
        /// 1 - muž, 2 - žena, 0 - nevím
        /// </summary>
        private int pohlavi = 0;

        /// <summary>
        /// Results of the three checks. The matching Provedeno flags record that each check
        /// actually ran, and CanSet and CanChange require both the result and the flag.
        /// </summary>
        private bool m_kontrolaDatNar = false;
        private bool kontrolaRC = false;
        private bool kontrolaZnakuRCvsDatNar = false;

        private bool kontrolaDatNarProvedeno = false;
        private bool kontrolaRcProvedeno = false;
        private bool kontrolaZnakuRCvsDatNarProvedeno = false;

        /// <summary>
        /// Kontrola zda čísla strina odpovídají číslům v zadaném rozsahu
        /// </summary>
        /// <param name="from">od</param>
        /// <param name="upTo">do</param>
        /// <param name="cislo">porovnávaný znak</param>
        private bool KontrolaCisloRozsah(int from, int upTo, char cislo)
        {
            return KontrolaCisloRozsah(from, upTo, cislo.ToString());
        }

        /// <summary>
        /// Kntrola čísla zda nejsou rozumně vyplnca
        /// </summary>
        private bool KontrolaCisloRozsah(int from, int upTo, String cislo)
        {
            int cit;
            // Parses the whole string, so "07" counts as 7 and a two-character pair is checked as
            // one number. Anything that does not parse fails.
            if (!(Int32.TryParse(cislo, out cit))) return false;

            if (cit < from || cit > upTo) return false;

            return true;
        }

        /// <summary>
        /// Kontola zdaz je znak číslo
        /// </summary>
        private bool KontrolaZnakNaCislo(char cislo)
        {
            int cit;
            return (Int32.TryParse(cislo.ToString(), out cit));
        }

        #region Kontroly na správný formát dat narození

        /// <summary>
        /// Checks only lengths: day and month must be one or two characters and the year exactly
        /// four. The later Substring and index reads in KontrolaDatNar rely on this.
        /// </summary>
        bool KontrolaFormatDatNar(String den, String mes, String rok)
        {
            if (den.Length > 2 || den.Length < 1)
            {
                return false;
            }

            if (mes.Length > 2 || mes.Length < 1)
            {
                return false;
            }

            if (rok.Length != 4)
            {
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Verifikuje celý rč i datum narození
        /// </summary>
        public void Kontrola(String datNarDen, String datNarMes, String datNarRok, String rodcis, String rodcisKonc)
        {
            // The code is checked only when the date passes; otherwise kontrolaRC keeps its
            // earlier value, and CanSet still fails because m_kontrolaDatNar is false. The rodcis
            // parameter here is a string that shadows the char array field, which only SetValues
            // fills.
            m_kontrolaDatNar = KontrolaDatNar(datNarDen, datNarMes, datNarRok);
            if (m_kontrolaDatNar) kontrolaRC = KontrolaRC(rodcis, rodcisKonc);
        }

        /// <summary>
        /// Kontrola zadaného data narození
        /// </summary>
        private bool KontrolaDatNar(String datNarDen, String datNarMes, String datNarRok)
        {
            kontrolaDatNarProvedeno = true;
            DateTime date;
            var s = String.Join(".", datNarDen, datNarMes, datNarRok);
            // A fully readable date is parsed as d.M.yyyy, which accepts a one- or two-digit day
            // and month. The parsed year must then fall between 1901 and 2011.
            var success = DateTime.TryParseExact(s, "d.M.yyyy", System.Globalization.DateTimeFormatInfo.CurrentInfo,
                                              System.Globalization.DateTimeStyles.None, out date);
            if (success)
            {
                int r = date.Year;
                if (r < 1901 || r > 2011)
                {
                    return false;
                }
            }
            else
            {
                // Parsing fails for any part that holds '*'. Each part is then checked character
                // by character, with '*' accepted in any position.
                if (!KontrolaFormatDatNar(datNarDen, datNarMes, datNarRok)) return false;

                bool denOdhadem = datNarDen.Contains("*"),
                     mesOdhad = datNarMes.Contains("*"),
                     rokOdhad = datNarRok.Contains("*");

                if (denOdhadem)
                {
                    if (datNarDen.Length == 2)
                    {
                        // A two-character day may start only with 0-3, so "3*" passes and "4*"
                        // fails. A one-character day must be 1-9 or '*'.
                        if (datNarDen[0] != '*' && !KontrolaCisloRozsah(0, 3, datNarDen[0])) return false;
                        if (datNarDen[1] != '*' && !KontrolaZnakNaCislo(datNarDen[1])) return false;
                    }
                    else
                    {
                        if (datNarDen[0] != '*' && !KontrolaCisloRozsah(1, 9, datNarDen[0])) return false;
                    }
                }
                else
                {
                    if (!KontrolaCisloRozsah(1, 31, datNarDen)) return false;
                }

                #region
                if (mesOdhad)
                {
                    if (datNarMes.Length == 2)
                    {
                        // Likewise, a two-character month may start only with 0 or 1, so "1*"
                        // passes and "2*" fails.
                        if (datNarMes[0] != '*' && !KontrolaCisloRozsah(0, 1, datNarMes[0])) return false;
                        if (datNarMes[1] != '*' && !KontrolaZnakNaCislo(datNarMes[1])) return false;
                    }
                    else
                    {
                        if (datNarMes[0] != '*' && !KontrolaCisloRozsah(1, 9, datNarMes[0])) return false;
                    }
                }
                else
                {
                    if (!KontrolaCisloRozsah(1, 12, datNarMes)) return false;
                }

                #endregion
                #region
                if (rokOdhad)
                {
                    // The first two year characters must be one of six allowed pairs; for example,
                    // "19*5" passes through "19". The last two characters must each be a digit or
                    // '*'.
                    String stoleti = datNarRok.Substring(0, 2);
                    if (stoleti != "19" && stoleti != "20" && stoleti != "1*" && stoleti != "2*" && stoleti != "*0" && stoleti != "*9")
                        return false;
                    if (datNarRok[2] != '*' && !KontrolaZnakNaCislo(datNarRok[2])) return false;
                    if (datNarRok[3] != '*' && !KontrolaZnakNaCislo(datNarRok[3])) return false;
                }
                else
                {
                    if (!KontrolaCisloRozsah(1901, 2011, datNarRok)) return false;
                }

                #endregion

            }

            return true;
        }

        #region Kontroly normálního RC

        private bool KontrolaRC(String rodcis, String rodcisKonc)
        {
            kontrolaRcProvedeno = true;
            // Only a code with no '*' in either part goes to RcKontrola.kontrolujRC, whose result
            // must be RCStatus.VALID. The checks below run in both cases.
            if (!rodcis.Contains("*") && !rodcisKonc.Contains("*"))
            {
                var status = RcKontrola.kontrolujRC(rodcis + rodcisKonc);
                if (status != RCStatus.VALID)
                {
                    return false;
                }
            }
            // A code of any length other than six fails here.
            if (rodcis.Length != 6) return false;
            if (rodcis[0] != '*' && !KontrolaZnakNaCislo(rodcis[0])) return false;
            if (rodcis[1] != '*' && !KontrolaZnakNaCislo(rodcis[1])) return false;
            String mesic = rodcis.Substring(2, 2);
            String den = rodcis.Substring(4, 2);

            // The sex sets the month range. With pohlavi 2 the month pair must be 51-62, with
            // pohlavi 1 it must be 01-12, and with 0 either range is accepted. Example: "856105"
            // has month pair "61", which passes for 2 and for 0 but fails for 1.
            if (pohlavi == 2)
            {
                if (rodcis[2] != '*' && !KontrolaCisloRozsah(5, 6, rodcis[2])) return false;
                if (!mesic.Contains("*") && !KontrolaCisloRozsah(51, 62, mesic)) return false;
            }
            else if (pohlavi == 1)
            {
                if (rodcis[2] != '*' && !KontrolaCisloRozsah(0, 1, rodcis[2])) return false;
                if (!mesic.Contains("*") && !KontrolaCisloRozsah(1, 12, mesic)) return false;
            }
            else
            {
                if (rodcis[2] != '*' &&
                    (!KontrolaCisloRozsah(0, 1, rodcis[2]) && !KontrolaCisloRozsah(5, 6, rodcis[2])))
                {
                    return false;
                }
                if (!mesic.Contains("*")
                    && (!KontrolaCisloRozsah(1, 12, mesic) && !KontrolaCisloRozsah(51, 62, mesic)))
                {
                    return false;
                }
            }

            if (rodcis[3] != '*' && !KontrolaZnakNaCislo(rodcis[3])) return false;
            // The day tens digit must be 0-3, and a readable day pair must be 1-31.
            if (rodcis[4] != '*' && !KontrolaCisloRozsah(0, 3, rodcis[4])) return false;
            if (rodcis[5] != '*' && !KontrolaZnakNaCislo(rodcis[5])) return false;

            if (!den.Contains("*") && !KontrolaCisloRozsah(1, 31, den)) return false;
            return true;
        }

        #endregion

        #region Kontrola RČ vs Datum Narození

        private bool KontrolaRcMatchDatNar()
        {
            kontrolaZnakuRCvsDatNarProvedeno = true;
            int rodcis2Zadana, datNarZadana;//vyuzivane kontrole hodnot ve 2. znaku rc a dat narozeni "pozpatku"
            // Position 2 is compared only when both sides are readable. The code digit, less 5 for
            // pohlavi 2, must equal the date's month tens digit; with pohlavi 0, either the digit
            // itself or the digit less 5 may match. Example: code "856105", date 5.11.1985 and
            // pohlavi 2 give 6 - 5 = 1, which matches.
            if (rodcis[2] != '*' && datNarReverseCoup[2] != '*')
            {
                if (!(Int32.TryParse(rodcis[2].ToString(), out rodcis2Zadana))) return false;
                if (!(Int32.TryParse(datNarReverseCoup[2].ToString(), out datNarZadana))) return false;
                // The date's month tens digit must be 0 or 1 to be compared.
                if (!KontrolaCisloRozsah(0, 1, datNarReverseCoup[2])) return false;
                if (pohlavi == 2)
                {
                    rodcis2Zadana -= 5;
                    if (rodcis2Zadana != datNarZadana) return false;
                }
                else if (pohlavi == 1)
                {
                    if (rodcis2Zadana != datNarZadana) return false;
                }
                else
                {
                    if (rodcis2Zadana != datNarZadana && rodcis2Zadana - 5 != datNarZadana) return false;
                }
            }

            // The other five positions must be equal wherever neither side is '*'.
            for (int i = 0; i < 2; i++)
            {
                if (rodcis[i] != '*' && datNarReverseCoup[i] != '*' && rodcis[i] != datNarReverseCoup[i]) return false;
            }
            for (int i = 3; i < 6; i++)
            {
                if (rodcis[i] != '*' && datNarReverseCoup[i] != '*' && rodcis[i] != datNarReverseCoup[i]) return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Je zadane rodné číslo a datum narození vypnyené rozumně ?
        /// </summary>
        public bool CanSet()
        {
            // Needs both format checks to have run and passed. CanChange below also needs the
            // cross-check run by SetValues.
            if (!m_kontrolaDatNar || !kontrolaRC || !kontrolaDatNarProvedeno || !kontrolaRcProvedeno) return false;
            return true;
        }
        public bool CanChange()
        {
            if (!m_kontrolaDatNar || !kontrolaRC || !kontrolaZnakuRCvsDatNar || !kontrolaDatNarProvedeno || !kontrolaRcProvedeno || !kontrolaZnakuRCvsDatNarProvedeno) return false;
            return true;
        }

        /// <summary>
        /// Do této funkce se pošlou údaje pro další práci. Funkce si je dá tam kam to potřebuje
        /// </summary>
        public void SetValues(String datNarDen, String datNarMes, String datNarRok, String rodCis)
        {
            char[] reverseCoup = new char[6];

            // A one-character day is right-aligned with a leading '0'. Any length other than one
            // or two throws.
            if (datNarDen.Length == 1)
            {
                reverseCoup[0] = '0';
                reverseCoup[1] = datNarDen[0];
                datNarDenShort = true;
            }
            else if (datNarDen.Length == 2)
            {
                reverseCoup[0] = datNarDen[0];
                reverseCoup[1] = datNarDen[1];
            }
            else
                throw new Exception("datNarDen musí být 1 nebo 2 znaky");

            if (datNarMes.Length == 1)
            {
                reverseCoup[2] = '0';
                reverseCoup[3] = datNarMes[0];
                datNarMesShort = true;
            }
            else if (datNarMes.Length == 2)
            {
                reverseCoup[2] = datNarMes[0];
                reverseCoup[3] = datNarMes[1];
            }
            else
                throw new Exception("datNarMes musí být 1 nebo 2 znaky");

            // Only the last two year characters go into the compared array; the first two go to
            // datNarLong.
            if (datNarRok.Length != 4) throw new Exception("rok v datumu musí být na 4 místa");

            reverseCoup[4] = datNarRok[2];
            reverseCoup[5] = datNarRok[3];
            datNarLong = datNarRok.Substring(0, 2);

            // Reorders day-month-year into year-month-day to match the code, so day "5", month
            // "11" and year "1985" give "851105".
            datNarReverseCoup[0] = reverseCoup[4];
            datNarReverseCoup[1] = reverseCoup[5];
            datNarReverseCoup[2] = reverseCoup[2];
            datNarReverseCoup[3] = reverseCoup[3];
            datNarReverseCoup[4] = reverseCoup[0];
            datNarReverseCoup[5] = reverseCoup[1];
            // rodCis must have at least six characters, otherwise indexing in the cross-check
            // throws. The cross-check runs here, so pohlavi must be set beforehand for it to
            // apply.
            rodcis = rodCis.ToCharArray();
            kontrolaZnakuRCvsDatNar = KontrolaRcMatchDatNar();

        }

        /// <summary>
        /// Nastaví pohlaví
        /// </summary>
        public void setPohlavi(String pohlaviString)
        {
            int i;
            // Only "1" and "2" set a sex. Any other number, or text that does not parse, gives 0,
            // which the checks treat as either sex.
            if (!int.TryParse(pohlaviString, out i))
                this.pohlavi = 0;
            else
            {
                switch (i)
                {
                    case 1:
                        this.pohlavi = 1;
                        break;
                    case 2:
                        this.pohlavi = 2;
                        break;
                    default:
                        this.pohlavi = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Oprava ('dopocítání') chybějících znaků v RČ na základě data narození
        /// </summary>
        public Boolean OpravRC()
        {
            bool provedeno = false;
            // Fills at most one '*' per call: the first one whose date counterpart is a digit. It
            // returns whether it filled one, so callers repeat the call to fill more.
            for (int i = 0; i < 6; i++)
            {
                if (rodcis[i] == '*' && !provedeno)
                {
                    String pomVar = datNarReverseCoup[i].ToString();
                    int pomInVar;
                    if (Int32.TryParse(pomVar, out pomInVar))
                    {
                        if (i != 2)
                        {
                            this.rodcis[i] = datNarReverseCoup[i];
                            provedeno = true;
                            break;
                        }
                        else
                        {
                            // At position 2 the sex decides. pohlavi 2 adds 5 to the month tens
                            // digit, so '1' becomes '6', and pohlavi 1 copies the digit. With
                            // pohlavi 0 the position is skipped and the scan goes on to later
                            // positions.
                            if (pohlavi == 2)
                            {
                                this.rodcis[i] = Convert.ToChar((pomInVar + 5).ToString());
                                provedeno = true;
                                break;
                            }
                            else if (pohlavi == 1)
                            {
                                this.rodcis[i] = datNarReverseCoup[i];
                                provedeno = true;
                                break;
                            }
                        }
                    }
                }
            }
            return provedeno;
        }

        /// <summary>
        /// Oprava ('dopocítání') chybějících znaků v Datu narození na základě RČ
        /// </summary>
        public Boolean OpravDatNar()
        {
            bool provedeno = false;
            int pomInVar = 0;
            String pomVar;
            // Mirrors OpravRC: it fills the first '*' in the date whose code counterpart is a
            // digit, one per call.
            for (int i = 0; i < 2; i++)
            {
                if (datNarReverseCoup[i] == '*' && !provedeno)
                {
                    pomVar = rodcis[i].ToString();
                    if (Int32.TryParse(pomVar, out pomInVar))
                    {
                        datNarReverseCoup[i] = rodcis[i];
                        return true;
                    }
                }
            }
            if (datNarReverseCoup[2] == '*' && !provedeno)
            {
                pomVar = rodcis[2].ToString();
                if (Int32.TryParse(pomVar, out pomInVar))
                {
                    // A code digit above 4 has the offset of 5 removed, so '6' gives '1'. This
                    // step does not read pohlavi.
                    if (pomInVar > 4)
                        pomInVar -= 5;
                    datNarReverseCoup[2] = Convert.ToChar((pomInVar).ToString());
                    return true;
                }
            }

            for (int i = 3; i < 6; i++)
            {
                if (datNarReverseCoup[i] == '*' && !provedeno)
                {
                    pomVar = rodcis[i].ToString();
                    if (Int32.TryParse(pomVar, out pomInVar))
                    {
                        datNarReverseCoup[i] = rodcis[i];
                        provedeno = true;
                        break;
                    }
                }
            }

            return provedeno;
        }

        /// <summary>
        /// Vráti RČ v typickém tvaru
        /// </summary>
        public String GetRC()
        {
            StringBuilder rcRet = new StringBuilder();
            // Returns the first six code characters, including any '*' still unfilled.
            for (int i = 0; i < 6; i++)
            {
                rcRet.Append(rodcis[i]);
            }
            return rcRet.ToString();
        }

        /// <summary>
        /// Vrací datum narození jako řetězec
        /// </summary>
        public string GetDatNar()
        {

            // Day and month keep their input width, giving "5.11.1985" for the example above.
            return String.Join(".", GetDatNarDen(), GetDatNarMes(), GetDatNarRok());

        }

        public string GetDatNarDen()
        {
            // The day comes from positions 4-5 and the month from positions 2-3 of the
            // year-month-day array.
            if (datNarDenShort) return datNarReverseCoup[5].ToString();
            else return datNarReverseCoup[4].ToString() + datNarReverseCoup[5].ToString();
        }

        public string GetDatNarMes()
        {
            if (datNarMesShort) return datNarReverseCoup[3].ToString();
            else return datNarReverseCoup[2].ToString() + datNarReverseCoup[3].ToString();
        }

        public string GetDatNarRok()
        {
            // The century is the input's first two characters and is never filled from the code.
            // The two compared year digits follow it.
            return datNarLong + datNarReverseCoup[0] + datNarReverseCoup[1];
        }
    }
}
