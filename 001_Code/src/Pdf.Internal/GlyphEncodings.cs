namespace Pdf.Internal
{
    // The PDF StandardEncoding: the built-in encoding of the standard Latin fonts.
    internal class StandardEncoding : GlyphEncoding
    {
        public StandardEncoding()
            : base("StandardEncoding")
        {
            AddMapping(32, "space"); AddMapping(33, "exclam"); AddMapping(34, "quotedbl");
            AddMapping(35, "numbersign"); AddMapping(36, "dollar"); AddMapping(37, "percent");
            AddMapping(38, "ampersand"); AddMapping(39, "quoteright"); AddMapping(40, "parenleft");
            AddMapping(41, "parenright"); AddMapping(42, "asterisk"); AddMapping(43, "plus"); AddMapping(44, "comma");
            AddMapping(45, "hyphen"); AddMapping(46, "period"); AddMapping(47, "slash"); AddMapping(48, "zero");
            AddMapping(49, "one"); AddMapping(50, "two"); AddMapping(51, "three"); AddMapping(52, "four");
            AddMapping(53, "five"); AddMapping(54, "six"); AddMapping(55, "seven"); AddMapping(56, "eight");
            AddMapping(57, "nine"); AddMapping(58, "colon"); AddMapping(59, "semicolon"); AddMapping(60, "less");
            AddMapping(61, "equal"); AddMapping(62, "greater"); AddMapping(63, "question"); AddMapping(64, "at");
            AddMapping(65, "A"); AddMapping(66, "B"); AddMapping(67, "C"); AddMapping(68, "D"); AddMapping(69, "E");
            AddMapping(70, "F"); AddMapping(71, "G"); AddMapping(72, "H"); AddMapping(73, "I"); AddMapping(74, "J");
            AddMapping(75, "K"); AddMapping(76, "L"); AddMapping(77, "M"); AddMapping(78, "N"); AddMapping(79, "O");
            AddMapping(80, "P"); AddMapping(81, "Q"); AddMapping(82, "R"); AddMapping(83, "S"); AddMapping(84, "T");
            AddMapping(85, "U"); AddMapping(86, "V"); AddMapping(87, "W"); AddMapping(88, "X"); AddMapping(89, "Y");
            AddMapping(90, "Z"); AddMapping(91, "bracketleft"); AddMapping(92, "backslash");
            AddMapping(93, "bracketright"); AddMapping(94, "asciicircum"); AddMapping(95, "underscore");
            AddMapping(96, "quoteleft"); AddMapping(97, "a"); AddMapping(98, "b"); AddMapping(99, "c");
            AddMapping(100, "d"); AddMapping(101, "e"); AddMapping(102, "f"); AddMapping(103, "g");
            AddMapping(104, "h"); AddMapping(105, "i"); AddMapping(106, "j"); AddMapping(107, "k");
            AddMapping(108, "l"); AddMapping(109, "m"); AddMapping(110, "n"); AddMapping(111, "o");
            AddMapping(112, "p"); AddMapping(113, "q"); AddMapping(114, "r"); AddMapping(115, "s");
            AddMapping(116, "t"); AddMapping(117, "u"); AddMapping(118, "v"); AddMapping(119, "w");
            AddMapping(120, "x"); AddMapping(121, "y"); AddMapping(122, "z"); AddMapping(123, "braceleft");
            AddMapping(124, "bar"); AddMapping(125, "braceright"); AddMapping(126, "asciitilde");
            AddMapping(161, "exclamdown"); AddMapping(162, "cent"); AddMapping(163, "sterling");
            AddMapping(164, "fraction"); AddMapping(165, "yen"); AddMapping(166, "florin");
            AddMapping(167, "section"); AddMapping(168, "currency"); AddMapping(169, "quotesingle");
            AddMapping(170, "quotedblleft"); AddMapping(171, "guillemotleft"); AddMapping(172, "guilsinglleft");
            AddMapping(173, "guilsinglright"); AddMapping(174, "fi"); AddMapping(175, "fl");
            AddMapping(177, "endash"); AddMapping(178, "dagger"); AddMapping(179, "daggerdbl");
            AddMapping(180, "periodcentered"); AddMapping(182, "paragraph"); AddMapping(183, "bullet");
            AddMapping(184, "quotesinglbase"); AddMapping(185, "quotedblbase"); AddMapping(186, "quotedblright");
            AddMapping(187, "guillemotright"); AddMapping(188, "ellipsis"); AddMapping(189, "perthousand");
            AddMapping(191, "questiondown"); AddMapping(193, "grave"); AddMapping(194, "acute");
            AddMapping(195, "circumflex"); AddMapping(196, "tilde"); AddMapping(197, "macron");
            AddMapping(198, "breve"); AddMapping(199, "dotaccent"); AddMapping(200, "dieresis");
            AddMapping(202, "ring"); AddMapping(203, "cedilla"); AddMapping(205, "hungarumlaut");
            AddMapping(206, "ogonek"); AddMapping(207, "caron"); AddMapping(208, "emdash"); AddMapping(225, "AE");
            AddMapping(227, "ordfeminine"); AddMapping(232, "Lslash"); AddMapping(233, "Oslash");
            AddMapping(234, "OE"); AddMapping(235, "ordmasculine"); AddMapping(241, "ae");
            AddMapping(245, "dotlessi"); AddMapping(248, "lslash"); AddMapping(249, "oslash"); AddMapping(250, "oe");
            AddMapping(251, "germandbls");
        }
    }

    // The encoding the library gives the simple fonts it writes itself: WinAnsiEncoding.
    internal class EmptyEncoding : GlyphEncoding
    {
        public EmptyEncoding()
            : base("WinAnsiEncoding")
        {
            AddMapping(32, "space"); AddMapping(33, "exclam"); AddMapping(34, "quotedbl");
            AddMapping(35, "numbersign"); AddMapping(36, "dollar"); AddMapping(37, "percent");
            AddMapping(38, "ampersand"); AddMapping(39, "quotesingle"); AddMapping(40, "parenleft");
            AddMapping(41, "parenright"); AddMapping(42, "asterisk"); AddMapping(43, "plus"); AddMapping(44, "comma");
            AddMapping(45, "hyphen"); AddMapping(46, "period"); AddMapping(47, "slash"); AddMapping(48, "zero");
            AddMapping(49, "one"); AddMapping(50, "two"); AddMapping(51, "three"); AddMapping(52, "four");
            AddMapping(53, "five"); AddMapping(54, "six"); AddMapping(55, "seven"); AddMapping(56, "eight");
            AddMapping(57, "nine"); AddMapping(58, "colon"); AddMapping(59, "semicolon"); AddMapping(60, "less");
            AddMapping(61, "equal"); AddMapping(62, "greater"); AddMapping(63, "question"); AddMapping(64, "at");
            AddMapping(65, "A"); AddMapping(66, "B"); AddMapping(67, "C"); AddMapping(68, "D"); AddMapping(69, "E");
            AddMapping(70, "F"); AddMapping(71, "G"); AddMapping(72, "H"); AddMapping(73, "I"); AddMapping(74, "J");
            AddMapping(75, "K"); AddMapping(76, "L"); AddMapping(77, "M"); AddMapping(78, "N"); AddMapping(79, "O");
            AddMapping(80, "P"); AddMapping(81, "Q"); AddMapping(82, "R"); AddMapping(83, "S"); AddMapping(84, "T");
            AddMapping(85, "U"); AddMapping(86, "V"); AddMapping(87, "W"); AddMapping(88, "X"); AddMapping(89, "Y");
            AddMapping(90, "Z"); AddMapping(91, "bracketleft"); AddMapping(92, "backslash");
            AddMapping(93, "bracketright"); AddMapping(94, "asciicircum"); AddMapping(95, "underscore");
            AddMapping(96, "grave"); AddMapping(97, "a"); AddMapping(98, "b"); AddMapping(99, "c");
            AddMapping(100, "d"); AddMapping(101, "e"); AddMapping(102, "f"); AddMapping(103, "g");
            AddMapping(104, "h"); AddMapping(105, "i"); AddMapping(106, "j"); AddMapping(107, "k");
            AddMapping(108, "l"); AddMapping(109, "m"); AddMapping(110, "n"); AddMapping(111, "o");
            AddMapping(112, "p"); AddMapping(113, "q"); AddMapping(114, "r"); AddMapping(115, "s");
            AddMapping(116, "t"); AddMapping(117, "u"); AddMapping(118, "v"); AddMapping(119, "w");
            AddMapping(120, "x"); AddMapping(121, "y"); AddMapping(122, "z"); AddMapping(123, "braceleft");
            AddMapping(124, "bar"); AddMapping(125, "braceright"); AddMapping(126, "asciitilde");
            AddMapping(128, "Euro"); AddMapping(130, "quotesinglbase"); AddMapping(131, "florin");
            AddMapping(132, "quotedblbase"); AddMapping(133, "ellipsis"); AddMapping(134, "dagger");
            AddMapping(135, "daggerdbl"); AddMapping(136, "circumflex"); AddMapping(137, "perthousand");
            AddMapping(138, "Scaron"); AddMapping(139, "guilsinglleft"); AddMapping(140, "OE");
            AddMapping(142, "Zcaron"); AddMapping(145, "quoteleft"); AddMapping(146, "quoteright");
            AddMapping(147, "quotedblleft"); AddMapping(148, "quotedblright"); AddMapping(149, "bullet");
            AddMapping(150, "endash"); AddMapping(151, "emdash"); AddMapping(152, "tilde");
            AddMapping(153, "trademark"); AddMapping(154, "scaron"); AddMapping(155, "guilsinglright");
            AddMapping(156, "oe"); AddMapping(158, "zcaron"); AddMapping(159, "Ydieresis"); AddMapping(160, "space");
            AddMapping(161, "exclamdown"); AddMapping(162, "cent"); AddMapping(163, "sterling");
            AddMapping(164, "currency"); AddMapping(165, "yen"); AddMapping(166, "brokenbar");
            AddMapping(167, "section"); AddMapping(168, "dieresis"); AddMapping(169, "copyright");
            AddMapping(170, "ordfeminine"); AddMapping(171, "guillemotleft"); AddMapping(172, "logicalnot");
            AddMapping(173, "hyphen"); AddMapping(174, "registered"); AddMapping(175, "macron");
            AddMapping(176, "degree"); AddMapping(177, "plusminus"); AddMapping(178, "twosuperior");
            AddMapping(179, "threesuperior"); AddMapping(180, "acute"); AddMapping(181, "mu");
            AddMapping(182, "paragraph"); AddMapping(183, "periodcentered"); AddMapping(184, "cedilla");
            AddMapping(185, "onesuperior"); AddMapping(186, "ordmasculine"); AddMapping(187, "guillemotright");
            AddMapping(188, "onequarter"); AddMapping(189, "onehalf"); AddMapping(190, "threequarters");
            AddMapping(191, "questiondown"); AddMapping(192, "Agrave"); AddMapping(193, "Aacute");
            AddMapping(194, "Acircumflex"); AddMapping(195, "Atilde"); AddMapping(196, "Adieresis");
            AddMapping(197, "Aring"); AddMapping(198, "AE"); AddMapping(199, "Ccedilla"); AddMapping(200, "Egrave");
            AddMapping(201, "Eacute"); AddMapping(202, "Ecircumflex"); AddMapping(203, "Edieresis");
            AddMapping(204, "Igrave"); AddMapping(205, "Iacute"); AddMapping(206, "Icircumflex");
            AddMapping(207, "Idieresis"); AddMapping(208, "Eth"); AddMapping(209, "Ntilde");
            AddMapping(210, "Ograve"); AddMapping(211, "Oacute"); AddMapping(212, "Ocircumflex");
            AddMapping(213, "Otilde"); AddMapping(214, "Odieresis"); AddMapping(215, "multiply");
            AddMapping(216, "Oslash"); AddMapping(217, "Ugrave"); AddMapping(218, "Uacute");
            AddMapping(219, "Ucircumflex"); AddMapping(220, "Udieresis"); AddMapping(221, "Yacute");
            AddMapping(222, "Thorn"); AddMapping(223, "germandbls"); AddMapping(224, "agrave");
            AddMapping(225, "aacute"); AddMapping(226, "acircumflex"); AddMapping(227, "atilde");
            AddMapping(228, "adieresis"); AddMapping(229, "aring"); AddMapping(230, "ae");
            AddMapping(231, "ccedilla"); AddMapping(232, "egrave"); AddMapping(233, "eacute");
            AddMapping(234, "ecircumflex"); AddMapping(235, "edieresis"); AddMapping(236, "igrave");
            AddMapping(237, "iacute"); AddMapping(238, "icircumflex"); AddMapping(239, "idieresis");
            AddMapping(240, "eth"); AddMapping(241, "ntilde"); AddMapping(242, "ograve"); AddMapping(243, "oacute");
            AddMapping(244, "ocircumflex"); AddMapping(245, "otilde"); AddMapping(246, "odieresis");
            AddMapping(247, "divide"); AddMapping(248, "oslash"); AddMapping(249, "ugrave");
            AddMapping(250, "uacute"); AddMapping(251, "ucircumflex"); AddMapping(252, "udieresis");
            AddMapping(253, "yacute"); AddMapping(254, "thorn"); AddMapping(255, "ydieresis");
        }
    }

    // The built-in encoding of the Symbol font.
    internal class SymbolEncoding : GlyphEncoding
    {
        public SymbolEncoding()
            : base("SymbolEncoding")
        {
            AddMapping(32, "space"); AddMapping(33, "exclam"); AddMapping(34, "universal");
            AddMapping(35, "numbersign"); AddMapping(36, "existential"); AddMapping(37, "percent");
            AddMapping(38, "ampersand"); AddMapping(39, "suchthat"); AddMapping(40, "parenleft");
            AddMapping(41, "parenright"); AddMapping(42, "asteriskmath"); AddMapping(43, "plus");
            AddMapping(44, "comma"); AddMapping(45, "minus"); AddMapping(46, "period"); AddMapping(47, "slash");
            AddMapping(48, "zero"); AddMapping(49, "one"); AddMapping(50, "two"); AddMapping(51, "three");
            AddMapping(52, "four"); AddMapping(53, "five"); AddMapping(54, "six"); AddMapping(55, "seven");
            AddMapping(56, "eight"); AddMapping(57, "nine"); AddMapping(58, "colon"); AddMapping(59, "semicolon");
            AddMapping(60, "less"); AddMapping(61, "equal"); AddMapping(62, "greater"); AddMapping(63, "question");
            AddMapping(64, "congruent"); AddMapping(65, "Alpha"); AddMapping(66, "Beta"); AddMapping(67, "Chi");
            AddMapping(68, "Delta"); AddMapping(69, "Epsilon"); AddMapping(70, "Phi"); AddMapping(71, "Gamma");
            AddMapping(72, "Eta"); AddMapping(73, "Iota"); AddMapping(74, "theta1"); AddMapping(75, "Kappa");
            AddMapping(76, "Lambda"); AddMapping(77, "Mu"); AddMapping(78, "Nu"); AddMapping(79, "Omicron");
            AddMapping(80, "Pi"); AddMapping(81, "Theta"); AddMapping(82, "Rho"); AddMapping(83, "Sigma");
            AddMapping(84, "Tau"); AddMapping(85, "Upsilon"); AddMapping(86, "sigma1"); AddMapping(87, "Omega");
            AddMapping(88, "Xi"); AddMapping(89, "Psi"); AddMapping(90, "Zeta"); AddMapping(91, "bracketleft");
            AddMapping(92, "therefore"); AddMapping(93, "bracketright"); AddMapping(94, "perpendicular");
            AddMapping(95, "underscore"); AddMapping(96, "radicalex"); AddMapping(97, "alpha");
            AddMapping(98, "beta"); AddMapping(99, "chi"); AddMapping(100, "delta"); AddMapping(101, "epsilon");
            AddMapping(102, "phi"); AddMapping(103, "gamma"); AddMapping(104, "eta"); AddMapping(105, "iota");
            AddMapping(106, "phi1"); AddMapping(107, "kappa"); AddMapping(108, "lambda"); AddMapping(109, "mu");
            AddMapping(110, "nu"); AddMapping(111, "omicron"); AddMapping(112, "pi"); AddMapping(113, "theta");
            AddMapping(114, "rho"); AddMapping(115, "sigma"); AddMapping(116, "tau"); AddMapping(117, "upsilon");
            AddMapping(118, "omega1"); AddMapping(119, "omega"); AddMapping(120, "xi"); AddMapping(121, "psi");
            AddMapping(122, "zeta"); AddMapping(123, "braceleft"); AddMapping(124, "bar");
            AddMapping(125, "braceright"); AddMapping(126, "similar"); AddMapping(160, "Euro");
            AddMapping(161, "Upsilon1"); AddMapping(162, "minute"); AddMapping(163, "lessequal");
            AddMapping(164, "fraction"); AddMapping(165, "infinity"); AddMapping(166, "florin");
            AddMapping(167, "club"); AddMapping(168, "diamond"); AddMapping(169, "heart"); AddMapping(170, "spade");
            AddMapping(171, "arrowboth"); AddMapping(172, "arrowleft"); AddMapping(173, "arrowup");
            AddMapping(174, "arrowright"); AddMapping(175, "arrowdown"); AddMapping(176, "degree");
            AddMapping(177, "plusminus"); AddMapping(178, "second"); AddMapping(179, "greaterequal");
            AddMapping(180, "multiply"); AddMapping(181, "proportional"); AddMapping(182, "partialdiff");
            AddMapping(183, "bullet"); AddMapping(184, "divide"); AddMapping(185, "notequal");
            AddMapping(186, "equivalence"); AddMapping(187, "approxequal"); AddMapping(188, "ellipsis");
            AddMapping(189, "arrowvertex"); AddMapping(190, "arrowhorizex"); AddMapping(191, "carriagereturn");
            AddMapping(192, "aleph"); AddMapping(193, "Ifraktur"); AddMapping(194, "Rfraktur");
            AddMapping(195, "weierstrass"); AddMapping(196, "circlemultiply"); AddMapping(197, "circleplus");
            AddMapping(198, "emptyset"); AddMapping(199, "intersection"); AddMapping(200, "union");
            AddMapping(201, "propersuperset"); AddMapping(202, "reflexsuperset"); AddMapping(203, "notsubset");
            AddMapping(204, "propersubset"); AddMapping(205, "reflexsubset"); AddMapping(206, "element");
            AddMapping(207, "notelement"); AddMapping(208, "angle"); AddMapping(209, "gradient");
            AddMapping(210, "registerserif"); AddMapping(211, "copyrightserif"); AddMapping(212, "trademarkserif");
            AddMapping(213, "product"); AddMapping(214, "radical"); AddMapping(215, "dotmath");
            AddMapping(216, "logicalnot"); AddMapping(217, "logicaland"); AddMapping(218, "logicalor");
            AddMapping(219, "arrowdblboth"); AddMapping(220, "arrowdblleft"); AddMapping(221, "arrowdblup");
            AddMapping(222, "arrowdblright"); AddMapping(223, "arrowdbldown"); AddMapping(224, "lozenge");
            AddMapping(225, "angleleft"); AddMapping(226, "registersans"); AddMapping(227, "copyrightsans");
            AddMapping(228, "trademarksans"); AddMapping(229, "summation"); AddMapping(230, "parenlefttp");
            AddMapping(231, "parenleftex"); AddMapping(232, "parenleftbt"); AddMapping(233, "bracketlefttp");
            AddMapping(234, "bracketleftex"); AddMapping(235, "bracketleftbt"); AddMapping(236, "bracelefttp");
            AddMapping(237, "braceleftmid"); AddMapping(238, "braceleftbt"); AddMapping(239, "braceex");
            AddMapping(241, "angleright"); AddMapping(242, "integral"); AddMapping(243, "integraltp");
            AddMapping(244, "integralex"); AddMapping(245, "integralbt"); AddMapping(246, "parenrighttp");
            AddMapping(247, "parenrightex"); AddMapping(248, "parenrightbt"); AddMapping(249, "bracketrighttp");
            AddMapping(250, "bracketrightex"); AddMapping(251, "bracketrightbt"); AddMapping(252, "bracerighttp");
            AddMapping(253, "bracerightmid"); AddMapping(254, "bracerightbt");
        }
    }

    // The built-in encoding of the ZapfDingbats font.
    internal class ZapfDingbatsEncoding : GlyphEncoding
    {
        public ZapfDingbatsEncoding()
            : base("ZapfDingbatsEncoding")
        {
            AddMapping(32, "space"); AddMapping(33, "a1"); AddMapping(34, "a2"); AddMapping(35, "a202");
            AddMapping(36, "a3"); AddMapping(37, "a4"); AddMapping(38, "a5"); AddMapping(39, "a119");
            AddMapping(40, "a118"); AddMapping(41, "a117"); AddMapping(42, "a11"); AddMapping(43, "a12");
            AddMapping(44, "a13"); AddMapping(45, "a14"); AddMapping(46, "a15"); AddMapping(47, "a16");
            AddMapping(48, "a105"); AddMapping(49, "a17"); AddMapping(50, "a18"); AddMapping(51, "a19");
            AddMapping(52, "a20"); AddMapping(53, "a21"); AddMapping(54, "a22"); AddMapping(55, "a23");
            AddMapping(56, "a24"); AddMapping(57, "a25"); AddMapping(58, "a26"); AddMapping(59, "a27");
            AddMapping(60, "a28"); AddMapping(61, "a6"); AddMapping(62, "a7"); AddMapping(63, "a8");
            AddMapping(64, "a9"); AddMapping(65, "a10"); AddMapping(66, "a29"); AddMapping(67, "a30");
            AddMapping(68, "a31"); AddMapping(69, "a32"); AddMapping(70, "a33"); AddMapping(71, "a34");
            AddMapping(72, "a35"); AddMapping(73, "a36"); AddMapping(74, "a37"); AddMapping(75, "a38");
            AddMapping(76, "a39"); AddMapping(77, "a40"); AddMapping(78, "a41"); AddMapping(79, "a42");
            AddMapping(80, "a43"); AddMapping(81, "a44"); AddMapping(82, "a45"); AddMapping(83, "a46");
            AddMapping(84, "a47"); AddMapping(85, "a48"); AddMapping(86, "a49"); AddMapping(87, "a50");
            AddMapping(88, "a51"); AddMapping(89, "a52"); AddMapping(90, "a53"); AddMapping(91, "a54");
            AddMapping(92, "a55"); AddMapping(93, "a56"); AddMapping(94, "a57"); AddMapping(95, "a58");
            AddMapping(96, "a59"); AddMapping(97, "a60"); AddMapping(98, "a61"); AddMapping(99, "a62");
            AddMapping(100, "a63"); AddMapping(101, "a64"); AddMapping(102, "a65"); AddMapping(103, "a66");
            AddMapping(104, "a67"); AddMapping(105, "a68"); AddMapping(106, "a69"); AddMapping(107, "a70");
            AddMapping(108, "a71"); AddMapping(109, "a72"); AddMapping(110, "a73"); AddMapping(111, "a74");
            AddMapping(112, "a203"); AddMapping(113, "a75"); AddMapping(114, "a204"); AddMapping(115, "a76");
            AddMapping(116, "a77"); AddMapping(117, "a78"); AddMapping(118, "a79"); AddMapping(119, "a81");
            AddMapping(120, "a82"); AddMapping(121, "a83"); AddMapping(122, "a84"); AddMapping(123, "a97");
            AddMapping(124, "a98"); AddMapping(125, "a99"); AddMapping(126, "a100"); AddMapping(128, "a89");
            AddMapping(129, "a90"); AddMapping(130, "a93"); AddMapping(131, "a94"); AddMapping(132, "a91");
            AddMapping(133, "a92"); AddMapping(134, "a205"); AddMapping(135, "a85"); AddMapping(136, "a206");
            AddMapping(137, "a86"); AddMapping(138, "a87"); AddMapping(139, "a88"); AddMapping(140, "a95");
            AddMapping(141, "a96"); AddMapping(161, "a101"); AddMapping(162, "a102"); AddMapping(163, "a103");
            AddMapping(164, "a104"); AddMapping(165, "a106"); AddMapping(166, "a107"); AddMapping(167, "a108");
            AddMapping(168, "a112"); AddMapping(169, "a111"); AddMapping(170, "a110"); AddMapping(171, "a109");
            AddMapping(172, "a120"); AddMapping(173, "a121"); AddMapping(174, "a122"); AddMapping(175, "a123");
            AddMapping(176, "a124"); AddMapping(177, "a125"); AddMapping(178, "a126"); AddMapping(179, "a127");
            AddMapping(180, "a128"); AddMapping(181, "a129"); AddMapping(182, "a130"); AddMapping(183, "a131");
            AddMapping(184, "a132"); AddMapping(185, "a133"); AddMapping(186, "a134"); AddMapping(187, "a135");
            AddMapping(188, "a136"); AddMapping(189, "a137"); AddMapping(190, "a138"); AddMapping(191, "a139");
            AddMapping(192, "a140"); AddMapping(193, "a141"); AddMapping(194, "a142"); AddMapping(195, "a143");
            AddMapping(196, "a144"); AddMapping(197, "a145"); AddMapping(198, "a146"); AddMapping(199, "a147");
            AddMapping(200, "a148"); AddMapping(201, "a149"); AddMapping(202, "a150"); AddMapping(203, "a151");
            AddMapping(204, "a152"); AddMapping(205, "a153"); AddMapping(206, "a154"); AddMapping(207, "a155");
            AddMapping(208, "a156"); AddMapping(209, "a157"); AddMapping(210, "a158"); AddMapping(211, "a159");
            AddMapping(212, "a160"); AddMapping(213, "a161"); AddMapping(214, "a163"); AddMapping(215, "a164");
            AddMapping(216, "a196"); AddMapping(217, "a165"); AddMapping(218, "a192"); AddMapping(219, "a166");
            AddMapping(220, "a167"); AddMapping(221, "a168"); AddMapping(222, "a169"); AddMapping(223, "a170");
            AddMapping(224, "a171"); AddMapping(225, "a172"); AddMapping(226, "a173"); AddMapping(227, "a162");
            AddMapping(228, "a174"); AddMapping(229, "a175"); AddMapping(230, "a176"); AddMapping(231, "a177");
            AddMapping(232, "a178"); AddMapping(233, "a179"); AddMapping(234, "a193"); AddMapping(235, "a180");
            AddMapping(236, "a199"); AddMapping(237, "a181"); AddMapping(238, "a200"); AddMapping(239, "a182");
            AddMapping(241, "a201"); AddMapping(242, "a183"); AddMapping(243, "a184"); AddMapping(244, "a197");
            AddMapping(245, "a185"); AddMapping(246, "a194"); AddMapping(247, "a198"); AddMapping(248, "a186");
            AddMapping(249, "a195"); AddMapping(250, "a187"); AddMapping(251, "a188"); AddMapping(252, "a189");
            AddMapping(253, "a190"); AddMapping(254, "a191");
        }
    }

}
