/*
 * Turns a part number and a variant number, both given as strings, into one material-number string
 * made of a base, a dot and an option code. An outer switch on the exact part string picks the
 * base number, and an inner switch on the parsed variant picks the option code; a few variants
 * also replace the base number. An unknown part or variant puts "undef" into its half of the
 * result. The class keeps no state, so calls are independent and may come in any order.
 */
using System;

namespace VA_Common.Evrato
{
	public class Matnr
	{
		/// <summary>
		/// Builds the result from two locals that the switches fill. Example: part "00070001" with
		/// variant "2" gives base "920040" and option "00010", so the result is "920040.00010". A
		/// part that matches no case leaves the option empty and returns "undef." with nothing
		/// after the dot. A known part with an unknown variant returns, for instance,
		/// "920042.undef".
		/// </summary>
		public string GetEvratoMatNr(string sPartNo, string sVariantNr)
		{
			string sMatNr = string.Empty;
			string sOption = string.Empty;

			// The variant is parsed before the part is checked, so text that is not a number
			// throws FormatException and anything outside 0 to 65535 throws OverflowException,
			// even for an unknown part. Leading zeros are accepted, so "02" and "2" pick the same
			// case, and a null string yields 0, which no inner switch lists.
			ushort u16VarNr = System.Convert.ToUInt16(sVariantNr);

			// Part numbers are matched as exact strings with their leading zeros, so "70001" falls
			// to the default case.
			switch (sPartNo)
			{
				#region VA510_nonadaptiv
				case "00070001":               // nonadaptiv
					sMatNr = "920040";
					switch (u16VarNr)
					{
						#region Nonadaptiv
						case 1: // no option
							sOption = "0";
							break;
						case 2: // 4-20 Option ohne RTU
							sOption = "00010";
							break;
						case 3: // profibus option ohne RTU
							sOption = "00020";
							break;
						case 4: // M-Bus option ohne RTU
							sOption = "00030";
							break;
						case 5: // ethernet option ohne RTU
							sOption = "00040";
							break;
						case 6: // meastech V4 PUR 1/1"
							sOption = "00050";
							break;
						case 7: // 4-20 option mit RTU
							sOption = "00060";
							break;
						case 8: // RTU
							sOption = "00200";
							break;
						case 9: // 4-20 option  mit RTU
							sOption = "00210";
							break;
						case 10: // Profibus  mit RTU
							sOption = "00220";
							break;
						case 11: // M-Bus option mit RTU
							sOption = "00230";
							break;
						case 12: // ethernet option mit RTU
							sOption = "00240";
							break;
						case 13: // meastech V4 PUR 1/1" mit RTU
							sOption = "00250";
							break;
						case 14: // CMM500
							sOption = "00260";
							break;
						#endregion
						// Variants 15 to 28 have no case here and yield "undef". Variant 30 gives
						// the same option code as variant 8, so one code can come from two
						// variants.
						case 29: // CMM500
							sOption = "0";
							break;
						case 30: // Ethernet mit RTU
							sOption = "00200";
							break;
						default:
							sOption = "undef";
							break;
					}

					break;
					#endregion
				#region
				case "00070002":               // nonadaptiv

					sMatNr = "920041";

					switch (u16VarNr)
					{
						case 1: // no option
							sOption = "0";
							break;
						case 2: // meastech V4 PUR 1/1"
							sOption = "00010";
							break;
						case 3: // RTU
							sOption = "00200";
							break;
						case 4: // meastech V4 PUR 1/1" mit RTU
							sOption = "00210";
							break;
						default:
							sOption = "undef";
							break;
					}

					break;
				#endregion
				case "00070003":               // nonadaptiv
					#region

					sMatNr = "920042";

					switch (u16VarNr)
					{
						case 1: // no option
							sOption = "0";
							break;
						case 2: // 4-20 Option ohne RTU
							sOption = "00010";
							break;
						case 3: // meastech V4 PUR 1/1" ohne RTU
							sOption = "00020";
							break;
						case 4: // Profibus option ohne RTU
							sOption = "00030";
							break;
						case 5: // RTU
							sOption = "00200";
							break;
						case 6: // 4-20 option mit RTU
							sOption = "00210";
							break;
						case 7: // meastech V4 PUR 1/1" mit RTU
							sOption = "00220";
							break;
						case 8: // Profibus  mit RTU
							sOption = "00230";
							break;
						case 9: // CMM500
							// Variants 9 to 12 overwrite the base number set above, so part
							// "00070003" with variant "9" returns "9E1008.0" instead of a "920042"
							// result.
							sMatNr = "9E1008";
							sOption = "0";
							break;
						case 10: // CMM500 mit RTU
							sMatNr = "9E1009";
							sOption = "0";
							break;
						case 11: // CMM500 DN80
							sMatNr = "9E1010";
							sOption = "0";
							break;
						case 12: // CMM500 DN80 mit RTU
							sMatNr = "9E1011";
							sOption = "0";
							break;
						default:
							sOption = "undef";
							break;
					}

					break;
				#endregion
				case "00070004":               // nonadaptiv
					#region
					sMatNr = "920043";

					switch (u16VarNr)
					{
						case 1: // no option
							sOption = "0";
							break;
						case 2: // 4-20 Option ohne RTU
							sOption = "00010";
							break;
						case 3: // meastech V4 PUR 1/1" ohne RTU
							sOption = "00020";
							break;
						case 4: // Profibus option ohne RTU
							sOption = "00030";
							break;
						case 5: // M-Bus option ohne RTU
							sOption = "00040";
							break;
						case 6: // RTU
							sOption = "00200";
							break;
						case 7: // 4-20 option mit RTU
							sOption = "00210";
							break;
						case 8: // meastech V4 PUR 1/1" mit RTU
							sOption = "00220";
							break;
						case 9: // Profibus  mit RTU
							sOption = "00230";
							break;
						case 10: // M-Bus option mit RTU
							sOption = "00240";
							break;
						default:
							sOption = "undef";
							break;
					}


					break;
				#endregion
				case "00070005":               // nonadaptiv
					#region
					sMatNr = "920044";
					// Only variant 1 is listed for this part; every other variant gives
					// "920044.undef".
					switch (u16VarNr)
					{
						case 1: // no option
							sOption = "0";
							break;
						default:
							sOption = "undef";
							break;
					}


					break;
				#endregion
				#region VA500 Breeze V Refactoring NextGen trackedit V5
				case "00070006":               // nonadaptiv
					sMatNr = "920050"; // define in SAP

					switch (u16VarNr)
					{
						case 1: //Breeze V NextGen Standard
							sOption = "0"; ;
							break;                            
						// Breeze V mit 4-20mA Schnittstelle (SS) (Option: 00010)
						case 2:
							sOption = "00010";
							break;
						// Breeze V mit PROFIBUS SS (Option: 00020)
						case 3:
							sOption = "00020";
							break;
						// Breeze V mit M-Bus SS (Option: 00030)
						case 4:
							sOption = "00030";
							break;
						// Breeze V mit ETHERNET SS (Option: 00040)
						case 5:
							sOption = "00040";
							break;
						// Breeze V mit MODBUS RTU SS (Option: 00050)
						case 6:
							sOption = "00050";
							break;
						case 7:
							sOption = "00200";
							break;
						case 8:
							sOption = "00210";
							break;
						case 9:
							sOption = "00220";
							break;
						case 10:
							sOption = "00230";
							break;
						case 11:
							sOption = "00240";
							break;
						case 12:
							sOption = "00250";
							break;
						default:
							sOption = "undef";
							break;
					}

					break;
				    #endregion
				#region VA500 Mixfox M Refactoring NextGen trackedit V5
			    case "00070007":               // nonadaptiv
					sMatNr = "920051"; // define in SAP

					switch (u16VarNr)
					{
						case 1: //Mixfox M NextGen Standard
							sOption = "0"; ;
							break;
						case 2:
							sOption = "00010";
							break;
						case 3:
							sOption = "00020";
							break;
						case 4:
							sOption = "00030";
							break;
						case 5:
							sOption = "00040";
							break;
						case 6:
							sOption = "00200";
							break;
						case 7:
							sOption = "00210";
							break;
						case 8:
							sOption = "00220";
							break;
						case 9:
							sOption = "00230";
							break;
						case 10:
                            sOption = "00240";
							break;
						// There is no case 11, so variant 11 returns "920051.undef" while variant
						// 12 returns "920051.00250".
						case 12:
							sOption = "00250";
							break;
						default:
							sOption = "undef";
							break;
					}
					break;
			    #endregion
				// Only the base becomes "undef" here. The option keeps its empty start value,
				// which is why the result ends in a bare dot.
				default:
					sMatNr = "undef";
					break;
			}

			return $"{sMatNr}.{sOption}";
		}
	}
}
