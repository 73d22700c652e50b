/*
 * Named uint status codes, each with the top bit set; they climb by one from Status01, except that
 * Status10 skips one value.
 */
namespace Pdf.Internal
{
	internal enum StatusCode : uint
	{
		Status01 = 2147483648u,
		Status02 = 2147483649u,
		Status03 = 2147483650u,
		Status04 = 2147483651u,
		Status05 = 2147483652u,
		Status06 = 2147483653u,
		Status07 = 2147483654u,
		Status08 = 2147483655u,
		Status09 = 2147483656u,
		Status10 = 2147483658u,
		Status11 = 2147483659u,
		Status12 = 2147483660u,
		Status13 = 2147483661u,
		Status14 = 2147483662u,
		Status15 = 2147483663u,
		Status16 = 2147483664u,
		Status17 = 2147483665u,
		Status18 = 2147483666u,
		Status19 = 2147483667u
	}
}
