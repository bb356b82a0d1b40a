namespace RenraVia.LorbevanDependencies
{
	/// <summary>
	/// Óratípus az OrarendElem struktúrájában
	/// </summary>
	public enum CalendarOraTypeEnum
	{
		/// <summary>
		/// Values are explicit and not in declaration order, and 7 is unassigned. Egyeb is 0, the
		/// default of an unset field.
		/// </summary>
		Egyeb = 0,

		/// <summary>
		/// Tanórán kívüli foglalkozás tételei
		/// </summary>
		TanoranKivuliFoglalkozas = 3,
		/// <summary>
		///  Foglalkozási terv ütemezési elem tételei: Csoportbontás, forduló, érettségi gyakorló,
		///  stb... Az idegen nyelvi és szabadon választott ütemezési elemek 
		///  csak a  fenti kódnál szereplő  típussal együtt kerülnek 
		///  visszaadásra.
		/// </summary>
		TanoranKivuliNaplozottFoglalkozas = 8,
		TanoranKivuliTevekenyseg = 4,

		/// <summary>
		/// Tanítási óra tételei
		/// </summary>
		TanitasiOra = 2,

		/// <summary>
		/// Tanév rendjéből tételek. 
		/// </summary>
		TanevRendjeEsemeny = 5,

		/// <summary>
		/// Órarend elem tételei 
		/// </summary>
		OrarendiOra = 1,
		
		/// <summary>
		/// Üres óra tételei
		/// </summary>
		UresOra = 6,

		/// <summary>
		/// A felhasználóhoz tartozó HaziFeladatokat 
		/// </summary>
		HaziFeladat = 9,

		/// <summary>
		/// Fogadóóra tételei
		/// </summary>
		Fogadoora = 10
	}
	
}
