using System;

/// <summary>
/// Flags of the views that are open; none and None both name the empty set.
/// </summary>
[Flags]
public enum MageAppUIViewMode
{
  none = 0,
  None = 0,
  DummyView = 1,
  ReviewView = 2,
  ParentalGateView = 4,
  FadingView = 8,
  InAppView = 16,
  BuyFullVersionView = 32,
  CrossPromotionView = 64
}

/// <summary>
/// UI languages; the count, none included, must match UISettings.langCount.
/// </summary>
public enum MageAppUILang
{
  none, en, ru, de, fr, es, it, pt, nl, sv, pl, tr, ar, hi, ja, ko, zh, zhTW, uni
}

public enum MageAppType { free, freemium, paid, lite }

public enum MageAppFadingMode { In, Out, InOut, OutContinued }

/// <summary>
/// std stands for the platform's own store (see MgUnityExtension.AutoDetect).
/// </summary>
public enum MageAppStore { std, google, amazon, apple }

public enum MageAppPlatform { android, ios, standalone }

public enum MageAppBrand { MAGE, BINI, WOOOW }

public enum MageAppStorageServices { OVH, Azure }

public enum MageAppReferalsSource { Cross, Other }

public enum MageAppAspectRatio { Aspect4by3, Aspect3by2, Aspect16by10, Aspect16by9, Aspect19by9, AspectOthers }

/// <summary>
/// ISO 3166-1 alpha-2 country codes; UN is the unknown country.
/// </summary>
public enum MageAppCountryCode
{
  UN, AD, AE, AF, AG, AI, AL, AM, AO, AQ, AR, AS, AT, AU, AW, AX, AZ, BA, BB, BD, BE, BF, BG, BH, BI, BJ, BL, BM, BN,
  BO, BQ, BR, BS, BT, BV, BW, BY, BZ, CA, CC, CD, CF, CG, CH, CI, CK, CL, CM, CN, CO, CR, CU, CV, CW, CX, CY, CZ, DE,
  DJ, DK, DM, DO, DZ, EC, EE, EG, EH, ER, ES, ET, FI, FJ, FK, FM, FO, FR, GA, GB, GD, GE, GF, GG, GH, GI, GL, GM, GN,
  GP, GQ, GR, GS, GT, GU, GW, GY, HK, HM, HN, HR, HT, HU, ID, IE, IL, IM, IN, IO, IQ, IR, IS, IT, JE, JM, JO, JP, KE,
  KG, KH, KI, KM, KN, KP, KR, KW, KY, KZ, LA, LB, LC, LI, LK, LR, LS, LT, LU, LV, LY, MA, MC, MD, ME, MF, MG, MH, MK,
  ML, MM, MN, MO, MP, MQ, MR, MS, MT, MU, MV, MW, MX, MY, MZ, NA, NC, NE, NF, NG, NI, NL, NO, NP, NR, NU, NZ, OM, PA,
  PE, PF, PG, PH, PK, PL, PM, PN, PR, PS, PT, PW, PY, QA, RE, RO, RS, RU, RW, SA, SB, SC, SD, SE, SG, SH, SI, SJ, SK,
  SL, SM, SN, SO, SR, SS, ST, SV, SX, SY, SZ, TC, TD, TF, TG, TH, TJ, TK, TL, TM, TN, TO, TR, TT, TV, TW, TZ, UA, UG,
  UM, US, UY, UZ, VA, VC, VE, VG, VI, VN, VU, WF, WS, YE, YT, ZA, ZM, ZW
}
