/*
 * Supplies a fixed set of GUID strings as internal compile-time constants, grouped in one class so
 * that other code in this assembly can refer to them by member name. The class has no methods and
 * no state, so callers read the values directly.
 */
using VELTELIX.Base;
using App.Internal;
using System.Web.UI;

namespace App.Internal {
	/// <summary>
	/// The class has only const members, so it never needs an instance, and each reference to a
	/// member is resolved at compile time.
	/// </summary>
	internal class ResourceGuids {
		/// <summary>
		/// Each value uses the hyphenated 8-4-4-4-12 hexadecimal layout without braces, which
		/// System.Guid parsing accepts. Const strings are copied into the compiled code that reads
		/// them, so a changed value takes effect there only after that code is rebuilt.
		/// </summary>
		public const string GuidValue01 = "9C143CEA-04A1-4C2B-8CD4-B4B9021C4F75";
		#region Constants

		/// <summary>
		/// The numbering uses two-digit suffixes, so sorting the names alphabetically keeps
		/// declaration order for up to 99 members.
		/// </summary>
		public const string GuidValue02 = "32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6";

		public const string GuidValue03 = "07112A06-6CEB-4A35-B9DE-2B5621D4AC71";

		public const string GuidValue04 = "46E80DAE-E41E-4ABE-B4C8-10D3936A5D97";

		public const string GuidValue05 = "01CB1D59-08A2-48BA-8662-5BE9B0052CA8";

		public const string GuidValue06 = "FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E";

		public const string GuidValue07 = "4AD5CEBA-0FCB-4F63-BE9F-27A5F1AA9D65";

		public const string GuidValue08 = "A06CE3E0-549A-4199-8A4B-74E053E1A20A";

		public const string GuidValue09 = "5BD0BA49-6A13-485E-99D4-AD9A50836E3A";

		public const string GuidValue10 = "8D3179D3-ED55-4CC2-A25B-152E0059BE6E";

		public const string GuidValue11 = "810919E7-A36D-4388-8090-12ED8A627831";

		public const string GuidValue12 = "F6CD03FB-1FCF-4498-8B45-8D9691B13212";

		public const string GuidValue13 = "EEDAF886-DA85-4135-9A5F-A76A3C02E6EA";

		public const string GuidValue14 = "706366A4-7638-4082-A0B3-9F086816CE31";

		public const string GuidValue15 = "E9C18C30-A1BA-40F9-A4DA-B51AF7E7B61D";

		public const string GuidValue16 = "63EDE0CF-A549-403B-89C1-24F48CDA546A";

		public const string GuidValue17 = "961015B6-2ACC-4B30-9919-D0D6138E6892";

		public const string GuidValue18 = "BE4FC493-3396-4151-BB41-B6BB20E37BCF";

		public const string GuidValue19 = "C512F7A3-5856-4B4A-AF65-B8D642BAB5E9";

		public const string GuidValue20 = "A2A2F939-8ABC-4B8F-A8E3-94C5FC3D2DA8";

		public const string GuidValue21 = "32C4FB66-3CB8-412B-9AF8-290BCD5D3807";

		public const string GuidValue22 = "CD7F9078-1AAD-471F-9A56-F7BE109CE206";

		public const string GuidValue23 = "5ED82841-4703-47FC-8FE7-03A321780CDA";

		public const string GuidValue24 = "FF7E7371-EA62-4D1E-B326-4030B887EE4D";

		public const string GuidValue25 = "E6ADE632-4833-48B8-99E1-26AE75328072";

		public const string GuidValue26 = "FCB78576-04BD-4176-99E0-0719180291E0";

		public const string GuidValue27 = "04B6D6AB-4703-4C64-A762-1A9D09B7077E";

		public const string GuidValue28 = "1DA87E1E-F3F2-4AB2-B1DB-25FD3A8B2CA5";

		public const string GuidValue29 = "30D97F86-7E85-4A11-B2DF-99519A6E8F88";

		public const string GuidValue30 = "4289668E-038C-4339-84B4-948C8EC5AD4D";

		public const string GuidValue31 = "2F3A4F4D-8C6F-4FB3-8162-48CF202E59D1";

		public const string GuidValue32 = "55479745-BE33-4ABB-B04F-E091F91BC98C";

		public const string GuidValue33 = "0914E59D-596C-4942-B067-4D5C09A6A4B3";

		public const string GuidValue34 = "2B4219A6-8CCF-4CE0-85DF-D11AADFB6DBF";

		public const string GuidValue35 = "3AB22B1D-6951-4888-A455-14A70FBB10AE";

		public const string GuidValue36 = "2A3094E8-3D72-46F0-AD66-03004032BC20";

		public const string GuidValue37 = "65F89916-5ADA-441B-BE9B-DB24417B4373";

		public const string GuidValue38 = "3B69150F-DFEA-4D6B-B5D7-48BC2D8C4AEB";

		public const string GuidValue39 = "E1AB4E02-56E4-4B52-AD8D-2327E47B5CD0";

		public const string GuidValue40 = "44ED1998-9DC7-46BB-87B2-A1DE202AF80E";

		public const string GuidValue41 = "5AFB8C8E-D8BF-46AD-8AFB-DD63D2C9AE2E";

		public const string GuidValue42 = "7F98365E-9DCE-4D65-A659-0DCA7D1DE208";

		public const string GuidValue43 = "47519DC0-86F0-4328-ACCB-CFF0498A08D1";

		public const string GuidValue44 = "EF99E94C-559D-4B5C-ADF1-968FDD61E5BB";

		public const string GuidValue45 = "0E65DC20-9DF5-443B-BD51-A9D341852B82";

		public const string GuidValue46 = "3B850A9F-6DDB-4494-A85F-4E40008361DB";

		public const string GuidValue47 = "6BD178B6-ED62-4836-9564-1342A738C5D9";

		public const string GuidValue48 = "8F266AD9-A867-49ED-8F1C-14434181994B";

		public const string GuidValue49 = "A867BC87-E2E4-4611-ABE8-24CC538267ED";

		public const string GuidValue50 = "09925713-AE3A-404A-A35A-3EBF991BDF84";

		public const string GuidValue51 = "48C02E92-B881-43A2-B8BB-2EEF13FFDD57";

		public const string GuidValue52 = "BBEFF529-3C63-4263-8839-1AE813042F2A";

		public const string GuidValue53 = "4EF2A06E-5171-4166-82A6-242BD1985E8A";

		/// <summary>
		/// This value contains lowercase hex digits. System.Guid parsing ignores case, but an
		/// ordinal string comparison against an all-uppercase form of the same GUID would not
		/// match.
		/// </summary>
		public const string GuidValue54 = "519FD9F3-C6D7-48e3-BA83-F53A15A3CD20";

		public const string GuidValue55 = "85A074AF-9170-4714-B85A-6FD57ACD8707";

		public const string GuidValue56 = "D8EBC38A-4237-4395-8227-8B234EC3EF12";

		/// <summary>
		/// This value is also mixed case, so comparing it as a parsed Guid rather than as raw text
		/// avoids case mismatches.
		/// </summary>
		public const string GuidValue57 = "D877A66C-9E75-4d29-BD48-426B705280FD";

		/// <summary>
		/// This value is mixed case too, and the same comparison note applies.
		/// </summary>
		public const string GuidValue58 = "1C62BC22-BE43-4a46-BB13-E8A5AC6650E5";

		public const string GuidValue59 = "F4AA2DC0-5510-410D-B9DB-40F200860D5F";

		public const string GuidValue60 = "B07569DF-AAB1-4833-B62F-F5D642A057B3";

		/// <summary>
		/// This is the last constant and it also has lowercase digits. A new value would follow it
		/// inside the region, taking the next two-digit suffix.
		/// </summary>
		public const string GuidValue61 = "477ED26A-2FF3-44e9-8659-87854008F167";

		#endregion
	}
}
