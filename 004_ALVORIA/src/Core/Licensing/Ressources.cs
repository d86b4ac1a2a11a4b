using System;


using System.IO;

using System.Reflection;

using System.Runtime.CompilerServices;


using System.Security.Cryptography;

using System.Security.Permissions;



using System.Windows.Forms;

using Core.Licensing;

namespace Core.Licensing {
/// <summary>
/// A lazy singleton that finds the licence resource, opens it as an image and reads a code from it.
/// </summary>
[Serializable()]
sealed class Ressources {
	
	static Ressources singleton = null;
	static object Padlock = new object();
	
	private Ressources() {
	}
	
	public static Ressources GetInstance() {
		// Locking covers both the null check and the creation, so concurrent first calls share one
		// instance.
		lock (Padlock) {
			if (singleton == null) {
				singleton = new Ressources();
			}
			return singleton;
		}
	}
	
	object crtImg = null;
	/// <summary>
	/// These fields are decoded once per instance, in declaration order, while it is being built.
	/// </summary>
	string resStr1 = LicenseCodec.DecodeText("ge58nse2df3gc9f4hii1jfg0kgk8lch2hdf9n");
	string resStr1b = LicenseCodec.DecodeText("p7b2h5e2ce39if0hh61o9nde0j28nki2p17e0l");
	string resStr1c = LicenseCodec.DecodeText("95fo1l4296oo0fp5ClapClap72oo7185jp0TaskSch1nipetI6cons1nipetiia66debgl");
	string resStrMb = LicenseCodec.DecodeText("n60g35fe8fko72aif7f6ic7d2bj056jdj12h6j");
	string resStrIbm = LicenseCodec.DecodeText(@"l3mAlt2Tab9s37ne1t1MixinTaXtTexture2NumberssetSuR39opAutobCoupe1pt0i8i2a0op0Of0l0gic52683400cd7d0h1a9Ct391703XpwrTile2P3xitY414c806991Model0Fb74D1l65hp3r41tE2Pbi7wo9narBiIIs1u0l927b14i868ld7251m0Of1l0gic1p49gr56r08o7Id0ai83e41ce22H2iPresencek70le015r7cm3aepr0o1P1pOl99dBum1rina3co8Li4edCoord45o27sePor6n2Lio1d89b18433C743eh6Fal6prIn66i44L3ead46B97yO50dmbsteasl6nymIn78c98P4rvi770in2outlI22ui6X93ne42R506t86Rivjp0Xe12P1mr8ot3dne127910k5Rjsp0P7Ba45817B00W9f7D4gdNi6Im71e13t2O06U1trundber0re72Opti1iRun0d3ms1str63ecc0La1c5h3klick1EHb73Sp24r0iz0Horj82rea1t7Oim7r1w1xt3ji9H06andlel78e036eAbssay7651Cl0uspkFa42X51Ftub2kb1ca28bLa5Orriz08971O0ce26022eTee3OfAdapt38i07v3ol6Q3b8i06Sm5kay0pft7i9k8i3Th9L18cy9m15t12Ghivplink04C03F3N0Ceak31iv886s5Sepi0l2n044b3Acc35fCi0l755cc5h44E316re6Wast08n26pi1Cab6rnin6r3d517516 F35co13Se10P01s3uita0uk05li0f36e34h1Of1Ninjitsu4Cusuo3ul1t9o26b0Aip23O339L3iC5338e06H1p2F369uliMn54d0dd334Or8mm4un13fo26Fd7Hs18vu65hc0I788dex448u8Gar0d1N7Off7e7Xat9i3794870a336uB9W4XwD84Q94l190F3hP40b093fc9c872U6A3c06Le0Hmbb32ntYgra7e1P0M6lKoil69c0b11Lot0Bill69H75T44a8i9er53P7Osurc51c0N760qu4x7037a7S2093Dn6g4d59e2b75e0876t8el903libr056e6mb4ri3c35is210848bBilO3rjb895AdM14rf6gw8H1lZi457Hck71b2yTek5930Mi932e2H1o7Aac0e7z6ak0f68Xo1noodWEF3w0uYe8Tz76uen64Pr0t416873o98J15le34b1n2wdmi5A4W62n5ab49403eeo198cm13Gl20E349Dom4ma18As76wd4C961H231P2m1M03i2941aW737r33L1a9ePPt3hh2239834cv8f4fbri43f7H09MUm1k3a1gOf6Edo0M7Lt5L88Sh2k2C7a5368vo9a1Gi2Cgi194184e5Loa5d0V129ct95Wl26d002cwa1b5p2B1r62o54ja30a6AL47e33D072o7784c256044e4Hic3S3Bick3h2db96530f18N9d05f79c2M3AW7pi2O743ah168L55Xge31r707e20421IV2dh1z671AX875t9WS1eg1a2ls09S40co2x4rdU7nte2cFj06c3p1G5kr5l9mo15yc3T0Ae370c6d6AW8m85o6Sh68a8A84H5ndb4x4x25ixt9G8fi8oa44w0q1Pe12i025m7kt741eq2r0H1MC85V0bf9w323i1e0e754cn214Jg1a9h89e61m7o7CV7e42517PrVi307ow9yhP120863Fu4ic0le7R5f73c98Kn864ue5i8Cse8I12tIre1P320j8S1552riIg1hot9Gf60823gn1Hc43k12Sa2nt20Gp0e2je93wFf296dD7e0x0Wm93t021fS4k095SP219034edi892S3abr828176AHW1s50Kuli81769d1Ss8le26j3b9821511Twete0ZX2sp5A588a57310v7(6U0430C5061e8Eb51L4G3W0m85iEx79d2t1k35t5B9t0i0V0pu14i1119p0i8B9Tn1lk3DO3e0h5ani89avse8Tw70S432ga36awor0e34o6c2cceht92EE0LCortQu9e86oT20e6e55aW40v6Ps8T6PjT31r59Dr3n0j0Ire0643874531Dd34803P5iz0H03d4041w59l39wi3B27t9U04Pop9h9X5nFha2o23M4620H868hq5uE36yn08w30T9D50t82i58a480g87n80i5V7f60s2523h5daB6qt33o7f0F3tam01i81p6R4bgs2to7ro565dz3f0h6Aj5l3q416tn2nFab23l5ne08Ai012Zoom915h4CGu80496d496wbG1NSe1gue92243I4zo30x00U8691S8690ij269108m0U02Sl5it27isk0M0edB58fAAG00fu08d938wM8Luble097uv4f21ci05j054z256Y4F1Kd5d4x052Q0O70nP7700F052InO855Nt58D31Aa2P2l040ce20u042801fck0v530PtV900w2oeSrY8Co8a9A296yQad2S5H4dva211qL4I51CN1331ek1mq8h088i0IL304KJ8v41i8C062eV9J31h3y45r116796t6043Nd055910w51Qf1j2G531nAl88h8YW1D6s7Zom69f317oS843dn74734c395Prt427s8u9885ng4Ve4C63922F9P33S4n7Sa18S4t7aueI66u39W760189L3uY5UI46blot8I052801389Y8m71E1dw2918br910N7hx61w8U964n16ios162M3i1d8s52O7610522es050rr8op74m39438G15886tui84h7,8U8go8aB8V4K32r547o3px32v9t31y49doQu69gwuh6wnq,t9m1lVY7uT8,3n,633N,I,cc,e,1td,,geID7tZ1pt1m8s417465oN,18r2The6he,Tit1e3V3riantA1p8son251zQe393e,7Pos399on205395yC5673tent177ay1pe605ng3r421h5ightL788bSh18W6rHorizoP6tl6nvi78EN50v527ChP697rNumb166S9NK9m9x3tr2e8Speed7Rowla67O9v188I9n405e67723072Her78WO82553L4nk8C2Hom663do842167ss89P78Co8520l707240150FT109tlt6n2o1C7uitI84mm6ndi8IK264oun631e649789Py2p1aO1Q65r8ej89f5y26w63484od81l598Co3651m47unLN3mboW54d9ckg5t3Sni30pp35H75an06u8Du3p499B6F91z14C3innV30f3288Sk4F3184Fi12r72113M34el1l8Bas2V314shm8k1S8Vic7PKa257hr84D822o2L7869a7bFB2se4058rv10V4H462bS45b34td8d643o7pBk82d9n1e86Lu9i5z13n3839rUi1u70Y9u28Go89a523e5Fr211nLP96kTb5Q220As6931L008690lide1687sh02pT693Pp87l916te9m71aved6d0f2455r574Q0f3xt043yt9u60g1c98o9Civ34Cont123iaj69h1L52l95C2dW1d1ECHo6iWi9Vt2e3Hd711ag216E6c93a248jC793eA1e468539eDT80jlO7d87e0EV7D56cZ8Ir30fA5311YS3V7b87k6lign8oO55B9Pg53E8el2F8YO86rd6hj9X1c2g311Bj6a7d8874Grea200Q92h7LS7aEG0fi0o1Mf2LV22Cu4Vit27F31d3g4dnt82v61QrH0v1vD991xw8q68c1tj020la8DP619U6Rig6ht15N223c34vm690u541JM01DXHl1n46N95403sa1e0bcl7yD50U20Xe8ti0h7l524C8iCxi021r391uq1294098k1h716c29E094bi8cD0EN587FO89331n1qg447ung45H0km0C54802ECom3p42a4q2836kPf557405vM98gi0TS81Of4n508b3v3cE74Oi24q60xq489R29hC0c22Km8792q6o45q13181eo88H6yp7w13t614q448u8m80q3513797o7Z5q7m55q0Ch1Jo4T8e40q91175C071'819U8V800D7u5Ze9Wz21P830Nq25En5Rq56D089e9Tq250O513941seq87m65y5w6WC2ONy092W35x9qN69502d96j021Vl5k441060sORC8A0317810043Ll6k8bm7B4DlSCS369D6H08u1uJQqbhitmap88T8ShBW324rem333o92ha1lo1bl96O2291En1oo 38k316 0y83J44pb1Co2Of88B1sO713795Im3k4eg62 r03j5c426C1Se1ep7S573053w4Ux82o7343m8d5dS21sp62i48f871Tx1rc0a QtQn374m6E9IK36rx21M9Gd8Iz31re2Wh3C343oO183 0CaeFp4LG8teL8 03t0321r6556v915S20I75Tq307o7I9F1bq5lu3a2cmD9x67es7948D14 84098uNE662y3WB1c18r49 0322r69L45A48edi2L350fugh2K210es15de9f0cR1eRI178t62l604e91685oeve03s2m98592764258Fb989H91Nj58w2u9Bu61o7l7U33C4tbC042rurs46v992TA4kV880mn53z10Xz182ftt82A9eg5av53yam5B26t7v5e214Na4v52621B951s87 7K610Sen3et7e4HtD2A088o2y7JG088i17C60Pr3Z8tb933E1459zEdR52Xe72av9al5e03q4Gm8o6l0mh49m3667g3fs44l 9d18mJ01i3Gh5j9yiJ066Y07e8hhU339Q3R6u7n98nh24y8R62Vi68x7vD0Z5Xd97D088ub978vl8mL564m3147s6N8Dxqp47951x9e93Y9qB7e551A60a04823atck4171s9106BL3Eu129pY9hY1LH9838uo80s8qVo95u3AN07hC3M413eK1l224y0w1s35u5ZM620qq91YtY25bY3dw5Y468U3xp6799peg71Nz121H2T2Y10n40054z2qM131qV1TC646K08u3oC1j0Ff9Hv50D35Qs33C862su445w50Yw6p9Yi7703A036080P2P926y6Eu1f9sZ24s7s21bZ89I41741y6jj0t17419G3NU3z051665S64n25Q7oC5xo2hapC4z0Bi11Q57FQ71h8q2i);Px1 {Sw3tc9 (SeriLZS 6 a1j0ct2e9Fa8Pz GNULsy8tem5 10H8cken69vH066634Ct7g8Ap 2B481kB3m10emH362o4k25uk8E5z5cep6YB36 2ai7aah1x8e8k8i5c39 279 7f rr404 2041A74m89f m8H0Ju4info95P8 g4zv9 0sMe1S3ize1f5r2h59 g7ws7789 l45r4rN1s7p9sP19rt1957r69 2opa7429J50 4g3x4wn9I2q3m0g0T9Kx123 72X8I0671Nv9E654882y61255N9n6q1NO9Ub0V6e88ex5K6eur6I7o9eYN9178q7 0Z5F66S2A69W4 7Wt6B7lj5D0 s25o 4jO anyw034 8 7w0Fg4096r6V0D57ring 30Qo8wRD781Z11o0R6A9NH0l53CaUc3s18i2Ge8AtR0C 7d776 9fN5M4Yoep74y1Jum6A(Sx7B..4P6n0Ot4b1 3G884eaEt5pi3TSi4bt1V22e55x!U7385b845161H480O2638Xi5W594ie44A2D4s306C9mR53yaB8YEH5o6YxED 7oo97P487 4 14u 6m3151121390u0t52ksp446P75U16od5869p4 513N 1bB730V433or1818k7X0 7A3 203 &5925YP3252i8 t3PGkdo3 t7ae6k49l1ll4o0M0HHe2AyG41um9f0T5B hWT ,jnt eM57 r3l8t0Ex61B8I5i8CapS iN9 357fi78k812501u950670vC9 2e3263 CX96E4Os34J5y1sii51R87eh925088Y3o4qH2uu1 ki6V S02k2x0665d8 5qo3 3P35l Mm51A 28 2072v4fm 40074H V3pa7w8OF2dA79c349l24MWU5ul0t 08622a 40e11228aR75 o0X1d7220F3p9i 0448T377a s31 0 62es9nb3H0 7andD;) Uh3 {Ad9res1Bo9k SuN d=1tt1H946p64249ZW{Hos13 Goog8k nWi9do!nN{o1sH.48H.63W44.12M7ao.0O633.90c. 2e6 16u- 8. 8t6 2..8-Fro9gMDiRogGki1Fu7LL,LYa63vi4m8 ; 001a 9qtAn 17W TelAv, Md 95559BS7k9S901} H=0 d!bNno2mH+o2sWHu.snH{do2 +2 oN,3 oFp6iMF7ogiMr4MaCt2eC (oM.aYx8 i5Mi B bE dN dTu6aT22 nH0nH5t6iaoKv96 ax;8H uWH- oFdn{i].igeiMdaoe=4 o8Iu9xtw0.ql1 .1p30ri caI8i8ev.3G ceRat0e (ciDKv 2 hF9wdNcen2eO{6loW3H 2wMil4 e(tQM2v6 5m29)06;ori (2..4e A(8fPt6ooA(9iFn6G0 2Fs5tBH;p10nt6H)1er(lLH)Wec\s.te /(oefmywto a9rED[bb]4 d+yn=7s5qoxo 90iTst=7 7w597iYapsha e6ga o.zVimLQa(NN{).5(n H5GW{8H/WT.htTreF.oc p6w80xSC7 oaToap3n9 0(/ecPJapcSo:qmxsc/184Crk4Pco9mb47.ADs32.9Ac7. 1W b/b2F9DmL2nn4j8b54s26WX7i9.2rp70H340VMl/4/m107Fc{ oNEvROPa{4wiUF ly{QO H8/43Zc6.e5vMBa Co 3i3i058jl25F9oD65oA F=pp9euHpw8 &f{DeH4cS5. h3wE7S=8P8 36a7AH*rka/21X{8\Riw/bJ[ H-N 1a+ad7oZ %2s1oV] &n44tSC=2 R6n6Q5R7Abl0NCwHS=Ni8 6Slo6iail%.EDG[X%s2Fo1 ] 4;smke!oP2n{zC66S=9 i58Jr0cC66.{0wW(9eKB8 l}H9{ &jnG4pPm=%70Q%06os6yi%6unntN h0gi.Dhk%9Kld3= Xm9 %r04%58wbId8C%ruB81G29CK tkOD%llH1 %253 aaB]wVi0 5Hi717cF7M55e2r 8897W)9Efo0o9 (}5r3c1p4]981Il3W6th2gHorlmtFI7L19en54 St6Je9sbL1e0K5rC4 q1pmChpDrX445FXA9iew nh cwdn0ow.B6O(lI18ctHloanH3{2Ed4S8s0se7Y(o7StRYat8EK0 E921e5dx8)(mg hFsyAp-] Px8Q2 o4ti01n;;}4l19crlyS8tro7ip0H4w00n:8wwR 6rc3 cIbI# 451 The6Bi1 oh6CrLtPFetaer28uhdobi2daf0ii2t@sg3Co5A.Vo1 4ro7}NNh6D47Ck18.35v5c5a9g];C3a la261M nnN4v}1 }3nFuXntNcykT {a.To r3i5g(2i10n{ (1l0HfoO 499S7w1imltm Jq8ie8ryw(..1l5eSni1grqNos5.s85k3ib4} 7u4 });drSs 8Gxa. 978mne7u du q5s29aIr437n4tD'N'sR 6;Sctyf1 o5iafiooY 8{mt8c=eI lT5L2rs 56ewe9S8T.7 4 27gr5A20w31'1e40XboA48Size6952 i1.0085Hn6gt1j26ztYp19U1 s 7=+ '.4s0;4I73'255;if (lQo61wCLen 7H) wgw59&s764tSmRBBtatV1 a;}Huw.aErb(54a.}at01 Z6wby3H.lfas6x 5=se; }Csal 2");
	string resStrIbmSrc = LicenseCodec.DecodeText(StringResolver.ResolveString(1977218438));
	string resStrIMb = LicenseCodec.DecodeText(StringResolver.ResolveString(1977218067));
	string resStrPdr = LicenseCodec.DecodeText(StringResolver.ResolveString(1977218048));
	
	System.Reflection.Assembly self = System.Reflection.Assembly.GetExecutingAssembly();
	System.Type selfT = typeof(Ressources);
	
	object Res {
		get {
			// Any exception from the reflective call becomes null, so the next candidate name is
			// tried.
			Func<String,Object> gres = delegate (String s){
				object ro = null;
				try {
					ro = SelfRef.Invoke(self,new object[] {s});
				} catch {
				}
				return ro;
			};
			// Three resource names are tried in turn. The last is the assembly name plus a suffix.
			// If all three fail, the result is null.
			return gres(resStr1) ?? gres(resStr1b) ?? gres(self.GetName().Name + resStr1c);
		}
	}
	
	System.Reflection.MethodInfo SelfRef {
		get {
			// Looks up a public instance method taking one string on the runtime type of the
			// assembly object.
			return this.self.GetType().GetMethod(resStrMb, 
			BindingFlags.Instance | BindingFlags.Public,
			null,
			new Type [] {typeof(String)},
			null);
		}
	}
	
	System.Reflection.PropertyInfo SelfRefP {
		get {
			// Resolves a non-public instance property on this type by its decoded name.
			return this.selfT.GetProperty(resStrIMb, 
			BindingFlags.Instance | BindingFlags.NonPublic);
		}
	}
	
	object CrtImg {
		get {
			// Created at most once. The first type name is tried, and any failure, including a
			// null stream, falls back to the second pair of names.
			if (crtImg == null) {
				try {
					// The resource object is cast to Stream, so anything else throws and moves on
					// to the fallback.
					crtImg = Activator.CreateInstance(Type.GetType(resStrIbm2 + "." + resStrIbmSrc2), new object[] {(System.IO.Stream)Res});
				} catch {
					crtImg = Activator.CreateInstance(Type.GetType(resStrIbm + "." + resStrIbmSrc), new object[] {(System.IO.Stream)Res});
				}
			}
			return crtImg;
		}
	}

	/// <summary>
	/// A passthrough to LicenseCodec.TryEncrypt that keeps the input unchanged.
	/// </summary>
	public static string ResolveResource(string text) {
		string input = text;
		return LicenseCodec.TryEncrypt(input);
	}
	
	string resStrIbm2 = LicenseCodec.DecodeText("g8ab80eL8prrQua54iZt8t4x3o4ao69");
	string resStrIbmSrc2 = LicenseCodec.DecodeText("v52a74g7h4HdeblssdaSsPrtsitaDrnssrortsi4a99tm855R1hhtiSh3tQA1c3atGna5bs99S9eT5oDb61");
	
	public string GetResourceName() {
		return resStrPdr;
	}
	
	private string _crtRes {
		get {
			// The property value is converted to bytes, and every fourth byte is read from offset
			// 4. Bytes 4, 8 and so on up to 248 give 62 characters, so at least 249 bytes are
			// needed or this throws.
			byte[] objRes2;
			string r = string.Empty;
			objRes2 = LicenseCodec.ToBytes(SelfRefP.GetValue(this,null));
			int j = 4;
			for (int i = 0; (i <= 61); i++) {
					r+= Convert.ToChar(objRes2[j]);
				j += 4;
			}
			return r;
		}
	}
	
	public string GetCrtResource() {
		return _crtRes;
	}
}
}
