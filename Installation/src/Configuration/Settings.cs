/*
 * Defines the settings model an installer loads from an XML file. LoadConfiguration deserializes
 * an InstallationConfiguration, whose Values list supplies keyed strings, each passed with a
 * fallback, for the wizard's texts and options. XmlSerializer writes only public fields and
 * read/write properties, so the stored file carries Values, VirtualDirectories, InstallerClasses,
 * the Folders and DeleteItems arrays and the WebConfig element. The get-only text properties are
 * not stored; they read Values again on every access. InstallerClass turns a "type, assembly"
 * string into an InstallationBaseClass instance by reflection, and the three list classes are
 * CollectionBase wrappers that reject items of any other type, null included.
 */
using System;
using Se.AlteTec.Installation;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Security.Principal;
using System.Windows.Forms;

namespace Installation.Configuration
{
	public class FolderSettings
	{
		public FolderSettings()
		{
		}
	}
	
	/// <summary>
	/// Root object of the configuration file; XmlSerializer needs the implicit public parameterless
	/// constructor it has, and by default expects a root element named InstallationConfiguration.
	/// Because every text property reads Values when called, assigning or editing Values after
	/// loading changes what those properties return.
	/// </summary>
	public class InstallationConfiguration : IConfigurationList
	{
		/// <summary>
		/// Backing store for Values; stays null until the getter first runs or a caller assigns a
		/// list.
		/// </summary>
		private Se.AlteTec.Data.ApplicationConfigurationValueList _values = null;

		/// <summary>
		/// VirtualDirectories to create
		/// </summary>
		public VirtualDirectorySettingsList VirtualDirectories
		{
			// Creates an empty list on first read, and again on the next read after null is
			// assigned, so this getter never returns null to callers or to the serializer.
			get
			{
				if (_virtualDirectories == null)
				{
					_virtualDirectories = new VirtualDirectorySettingsList();
				}
				return _virtualDirectories;
			}
			set {_virtualDirectories = value;}
		}
		private VirtualDirectorySettingsList _virtualDirectories = null;

		/// <summary>
		/// A list of folders to be copied
		/// </summary>
		[XmlArrayItem("Folder")]
		[XmlArray] 
		public string[] Folders = null;

		/// <summary>
		/// A list of items to delete
		/// </summary>
		[XmlArrayItem("DeleteItem")]
		[XmlArray] 
		public string[] DeleteItems = null;

		/// <summary>
		/// Passes both the key and the fallback straight to the Values indexer. XmlSerializer
		/// ignores indexers, so neither indexer affects what is saved.
		/// </summary>
		public string this[string key, string defaultValue]
		{
			get
			{
				return this.Values[key, defaultValue];
			}
		}

		/// <summary>
		/// Same lookup with null as the fallback.
		/// </summary>
		public string this[string key]
		{
			get
			{
				return this[key, null];
			}
		}

		/// <summary>
		/// Application configuration values
		/// </summary>
		public Se.AlteTec.Data.ApplicationConfigurationValueList Values
		{
			// Lazy creation as for VirtualDirectories: the getter rebuilds an empty list whenever
			// the field is null, so a loaded file without a Values element still yields a usable
			// list.
			get
			{
				if (_values == null)
				{
					_values = new Se.AlteTec.Data.ApplicationConfigurationValueList();
				}
				return _values;
			}
			set {_values = value;}
		}

		/// <summary>
		/// The web.config file to modify
		/// </summary>
		public System.Xml.XmlElement WebConfig 
		{
			// Kept as a raw XmlElement, so XmlSerializer writes and reads this element and all its
			// children as they stand instead of mapping them to typed members; it stays null
			// unless the file or a caller provides one.
			get 
			{
				return _webConfig;
			}
			set 
			{
				_webConfig = value;
			}
		} private System.Xml.XmlElement _webConfig = null;

		/// <summary>
		/// A list of installer classes to install
		/// </summary>
		public InstallerClassList InstallerClasses
		{
			// Lazily created like the other lists, so callers can iterate it without a null check
			// even when the file lists no installer classes.
			get
			{
				if(_installerClasses == null)
				{
					_installerClasses = new InstallerClassList();
				}
				return _installerClasses;
			}
			set {_installerClasses = value;}
		} private InstallerClassList _installerClasses = null;

		/// <summary>
		/// True only when the connection-string key yields a string of length one or more; a null
		/// and an empty result both give false.
		/// </summary>
		public bool InstallSettings_SelectCustomDatabase
		{
			get
			{
				return this.WebConfigKey_CustomDatabaseConnectionString != null && this.WebConfigKey_CustomDatabaseConnectionString.Length > 0;
			}
		}

		/// <summary>
		/// bool.Parse accepts "true" or "false" in any letter case, with surrounding white space;
		/// any other stored text throws FormatException here instead of falling back to false.
		/// </summary>
		public bool InstallSettings_PromptForLicenseFile
		{
			get
			{
				return bool.Parse(this.Values["InstallSettings_PromptForLicenseFile", "false"]);
			}
		}

		/// <summary>
		/// Passes null as the fallback, so the result for an absent key is whatever the Values
		/// indexer yields for a null fallback.
		/// </summary>
		public string License_ProductName
		{
			get
			{
				return this.Values["License_ProductName", null];
			}
		}

		/// <summary>
		/// Read by InstallSettings_SelectCustomDatabase, so this key also decides that flag.
		/// </summary>
		public string WebConfigKey_CustomDatabaseConnectionString
		{
			get
			{
				return this.Values["WebConfigKey_CustomDatabaseConnectionString", null];
			}
		}

		/// <summary>
		/// Each text property from here on follows one pattern: a fixed key looked up in Values,
		/// with a built-in text passed as the fallback.
		/// </summary>
		public string Error_InvalidLicenseInformation_Message
		{
			get
			{
				return this.Values["Error_InvalidLicenseInformation_Message", "You have entered invalid license information for ImageVault."];
			}
		}

		public string ProductName
		{
			get
			{
				return this.Values["ProductName", "ImageVaultNET"];
			}
		}

		public string InstallProcedure_Welcome_TitleRow_1
		{
			get
			{
				return this.Values["InstallProcedure_Welcome_TitleRow_1", "Welcome to EPiServer module installation"];
			}
		}

		public string InstallProcedure_EnterSQLServer_TitleRow_2
		{
			get
			{
				return this.Values["InstallProcedure_EnterSQLServer_TitleRow_2", "Select the SQL server where you want to store the database."];
			}
		}

		/// <summary>
		/// The fallback is the ProductName property, which has its own fallback, so this reads
		/// Values twice and depends on whatever ProductName yields at that moment.
		/// </summary>
		public string InstallProcedure_EnterSQLServer_DefaultDatabaseName
		{
			get
			{
				return this.Values["InstallProcedure_EnterSQLServer_DefaultDatabaseName", this.ProductName];
			}
		}
        
		public string InstallProcedure_ReadyToInstall_TitleRow_2
		{
			get
			{
				return this.Values["InstallProcedure_ReadyToInstall_TitleRow_2", "Press finish to install ImageVault."];
			}
		}

		public string InstallProcedure_SelectWebServer_TitleRow_1
		{
			get
			{
				return this.Values["InstallProcedure_SelectWebServer_TitleRow_1", "EPiServer Installation"];
			}
		}

		public string InstallProcedure_SelectWebServer_TitleRow_2
		{
			get
			{
				return this.Values["InstallProcedure_SelectWebServer_TitleRow_2", "Select where the EPiServer installation is located."];
			}
		}

		/// <summary>
		/// Window title text, looked up in Values under the key "Title".
		/// </summary>
		public string Title
		{
			get 
			{
				return this.Values["Title", "EPiServer module Installation"];
			}
		}

		/// <summary>
		/// Greeting text shown by the wizard; the built-in fallback contains escaped line breaks
		/// that the caller displays as they are.
		/// </summary>
		public string GreetingMessage
		{
			get 
			{
				return this.Values["GreetingMessage", "This wizard will help you install ImageVaultNET for EPiServer 4.0.0.21 and above.\n\nPlease send an email to mailto:support@installer.example if you have any problems with the installation.\n\nImageGlue.NET and Ghostscript will also be installed during the installation process.\n"];
			}
		}

		/// <summary>
		/// License text shown by the wizard; a LicenseMessage key in Values replaces the long
		/// built-in fallback entirely.
		/// </summary>
		public string LicenseMessage
		{
			get 
			{
				return this.Values["LicenseMessage", "LICENSVILLKOR FÖR IMAGEVAULT, EPiSERVER 4.0x PROFESSIONAL™ VERSIONENVIKTIGT. LÄS IGENOM DE ALLMÄNNA VILLKOREN FÖR LICENSAVTALET NEDAN INNAN DU INSTALLERAR OCH ANVÄNDER PROGRAMMET. GENOM ATT DU INSTALLERAR, FRAMSTÄLLER EXEMPLAR AV, LADDAR NED, HAR TILLGÅNG TILL ELLER PÅ ANNAT SÄTT ANVÄNDER PROGRAMVARAN, ACCEPTERAR DU NEDANSTÅENDE LICENSVILLKOR OCH DETTA LICENSAVTAL BLIR DÄRIGENOM BINDANDE. OM DU INTE ACCEPTERAR NÅGOT VILLKOR RETURNERAR DU PROGRAMMET TILL DET FÖRETAG DÄR DU FICK DET MOT FULL ERSÄTTNING FÖR LICENSAVGIFTEN OCH ÅTERGÅNG AV KÖPET.Detta slutanvändaravtal (\"Avtalet\") är ett bindande avtal mellan slutanvändaren (\"Licenstagaren\") och AlteTec AB (\"Ägaren\"). Avtalet reglerar installation och bruk av mjukvara identifierad ovan och inkluderar därmed programvara och eventuellt tillhörande medier, skriftligt material och \"online-\" eller elektronisk dokumentation (\"Programvaran\"). Programvaran omfattar även eventuella uppdateringar och tillägg till den ursprungliga Programvaran som tillhandahållits av Ägaren.Programvaran kan anpassas och vidareutvecklas. Sådan vidareutveckling skall bara göras av en av Ägaren auktoriserad utvecklare. Sådan utvecklare benämns i detta avtal \"Licensgivare\". Vidareutveckling och anpassning som tillhandahålls tillsammans med eller i anslutning till Programvaran skall regleras i särskilt avtal.Licenstagarens rättigheter och skyldigheter specificeras nedan och omfattar endast installation och användning av Programvaran enligt detta Avtal. Programvaran säljs inte, den licensieras. Äganderätten och samtliga ej uttryckligen upplåtna rättigheter till Programvaran kvarstår hos Ägaren. Programvaran skyddas av upphovsrättslagstiftning och internationella upphovsrättskonventioner samt andra immaterialrättsliga lagar och konventioner\n\n1.LICENSENS OMFATTNING \n\nDenna licens ger Licenstagaren rätt att - installera, använda, ha tillgång till, visa, köra eller på annat sätt interaktivt arbeta med ett exemplar av Programvaran, på en enskild dator, nätverksserver eller arbetsstation.För det fall att Programvaran tillhandahållits utan att vara fixerad till ett media, får Licenstagaren skapa en säkerhetskopia för arkiveringsändamål. Ägaren förbehåller sig samtliga rättigheter som inte uttryckligen beviljas.Programvaran kan anpassas och vidareutvecklas av en av Ägaren auktoriseradutvecklare. Sådan utvecklare benämns i detta avtal \"Licensgivare\". Ansvar och rättigheter vid vidareutveckling och anpassning av Programvaran skall regleras i särskilt avtal mellan Licenstagare och Licensgivare. I händelse av att sådant avtal ej träffats eller kommit till stånd, gäller att Licenstagaren endast har rätt att installera och använda en sådan utveckling i enlighet med detta avtal.2.KORT BESKRIVNING AV RÄTTIGHETER + BEGRÄNSNINGAR- Licenstagaren får ej hyra ut, leasa ut, låna ut, distribuera, återförsälja, vidareförsälja eller annars tillhandahålla Programvaran till annan mot eller utan ersättning annat än som en del av en fullständig överlåtelse av Programvaran.- Licenstagaren har inte, förutom vad som är uttryckligen tillåtet enligt lag, rätt att förändra, dekompilera eller på annat sätt utnyttja koden till Programvaran. Den första Licenstagaren av Programvaran har rätt att endast en gång göra en permanent överlåtelse av detta Avtal och denna Programvara direkt till en slutanvändare. Denna överlåtelse måste innehålla hela Programvaran (inklusive samtliga komponenter, media och skriftligt material, eventuella uppgraderingar) och köparen måste uttryckligen och skriftligen acceptera detta Avtal. Programvaran kan innehålla teknologi som gör det möjligt att dela applikationer mellan två eller fler datorer, även om applikationen endast är installerad på en av datorerna. Licenstagaren har rätt att använda denna teknologi, i enlighet med licens, tillsammans med Ägarens och Microsofts applikationsprodukter för flerpartskonferenser. 3.UPPSÄGNINGDetta Avtal gäller tills det att det sägs upp. Licenstagaren kan säga upp Avtalet när som helst. Avtalet upphör automatiskt att gälla, utan underrättelse, om Licenstagaren bryter mot något av villkoren i detta Avtal. I båda fall måste Licenstagaren förstöra samtliga exemplar av Programvaran och samtliga dess komponenter. 4.UPPHOVSRÄTT & IMMATERIALRÄTTÄgande-, varumärkes- och upphovsrättigheter till Programvaran  (inklusive, men utan begränsning till, avbilder, animationer, text och tillbehörsprogram (\"applets\") som inarbetats i Programvaran), medföljande skriftligt material och eventuella exemplar av  Programvaran, tillkommer Ägaren. Äganderätten och immaterialrättigheterna till det innehåll som Licenstagaren kan få tillgång till genom användning av Programvaran, tillkommer respektive ägare av innehållet och kan vara skyddat av upphovsrättslig lagstiftning eller andra immaterialrättsliga lagar och konventioner. Detta Avtal beviljar Licenstagaren inte några rättigheter att använda sådant innehåll.5.ANMÄRKNING OM SÄKERHETVid användning av Internet bör Licenstagaren särskilt uppmärksamma säkerhetsaspekterna. Säkerhetshål kan finnas eller upptäckas i standardprogram. Detta är särskilt vanligt i marknadsdominerande applikationer och plattformar. Ägaren och Licensgivaren uppmanar därför Licenstagaren att noga följa upp och bevaka utvecklingen på området, för att kunna förebygga och säkerställa säkerheten vid användning av Programvaran.Små fel eller misstag vid konfigurering och/eller installation kan förorsaka eller resultera i säkerhetsproblem.INTE UNDER NÅGRA OMSTÄNDIGHETER, INKLUSIVE OAKTSAMHET, SKALL ÄGARE ELLER LICENSGIVARE ANSES ERSÄTTNINGSSKYLDIGA FÖR DIREKTA ELLER INDIREKTA SKADOR SOM FÖLJER FRÅN ANVÄNDANDE ELLER OFÖRMÅGA ATT KUNNA ANVÄNDA PROGRAMVARAN. DETTA GÄLLER ÄVEN OM ÄGAREN ELLER LICENSGIVAREN SKULLE HA INFORMERATS OM MÖJLIGHETEN TILL SÅDANA SAMBAND. Denna fördelning av risken reflekteras i priset för licensen. Inte i något fall ska ersättning kunna överstiga kostnaden för Programvaran.6.BEGRÄNSAD GARANTI Licenstagaren åtar sig att innan installation och användning av Programvaran genomföra kontroll av funktionalitet, prestanda och kvalitet. Fel och brister kan inte uteslutas i Programvaran, och Licenstagaren är införstådd med att all installationoch användning  sker på Licenstagarens risk. ÄGARE OCH LICENSGIVARE ÅTAR SIG INGA DIREKTA ELLER INDIREKTA GARANTIÅTAGANDEN BETRÄFFANDE SÄLJBARHET ELLER LÄMPLIGHET FÖR SÄRSKILDA ÄNDAMÅL. SKULLE PROGRAMVARAN VISA SIG HA DEFEKTER MÅSTE LICENSTAGAREN STÅ FÖR HELA KOSTNADEN FÖR NÖDVÄNDIG SERVICE, REPARATION OCH  KORRIGERING. ÄGARE, LICENSGIVARE, DISTRIBUTÖR OCH ÅTERFÖRSÄLJARE GARANTERAR DÄRMED INTE ATT PROGRAMVARAN KOMMER ATT SVARA UPP MOT LICENSTAGARENS ÖNSKEMÅL, ELLER ATT DET KOMMER ATTFUNGERA UTAN AVBROTT, SÄKERT ELLER FELFRITT ELLER ATT BRISTER KOMMERATT KORRIGERAS.Förtydligande: EPiServer installeras tillsammans med programvaror från Microsoft. ElektroPosts begränsade garanti motsvarar därför de garantier Microsoft har för sina programvaror.7.BEGRÄNSAD SKADESTÅNDSSKYLDIGHETINTE UNDER NÅGRA OMSTÄNDIGHETER SKALL ÄGARE, LICENSGIVARE ELLER LEVERANTÖR BLI ELLER ANSES ERSÄTTNINGSSKYLDIGA FÖR SKADOR, INKLUSIVE DIREKTA OCH INDIREKTA UTGIFTER, FÖRLORAD INTÄKT, KAPITALFÖRLUST ELLER ANDRA SKADOR SOM HAR UPPSTÅTT VID ANVÄNDNING AV ELLER OFÖRMÅGA ATT ANVÄNDA PROGRAMVARAN. Denna allokering av risk reflekteras i priset för licensen att använda Programvaran. Inte i något fall skall ersättningen kunna överstiga kostnaden för denna licens.8.SUPPORTIngen support, uppgraderingar eller uppdateringar tillhandahålls under detta avtal. Support av Programvaran tillhandahålls inte av Ägaren, eller bolag ingående eller relaterade till Ägaren. Licenstagaren hänvisas till dokumentation och till Licensgivarens support.9.LAGVAL + TVISTELÖSNINGTvist avseende giltighet, tolkning, tillämplighet eller tillämpning av detta avtal samt därur härflytande rättsförhållanden skall slutligt avgöras enligt förenklat skiljeförfarande. Skiljeförfarandet skall äga rum i Sverige. Vid tolkning av detta avtal skall svensk lag tillämpas. 10.ÖVRIGTDetta Avtal konstituerar hela avtalet och alla överenskommelser mellan parterna samt ersätter alla tidigare förhandlingar, åtaganden och skrivelser i anslutning därtill.Ändringar eller tillägg till detta avtal skall för att vara gällande mellan parterna ske i skriftlig form.Om Licenstagaren har frågor om detta Avtal eller i övrigt önskar kontakt med Ägaren ombeds denne kontakta AlteTec AB/ Exempelgatan 1/ 123 45 Exempelstad/ Sweden, phone +46 (0)00 000 00 00, fax +46 (0)00 000 00 01, mailto:support@installer.example."];
			}
		}

		public string LicenseFileMessage
		{
			get 
			{
				return this.Values["LicenseFileMessage", ""];
			}
		}

		/// <summary>
		/// Load configuration from file
		/// </summary>
		/// <param name="path">Full path to configuration file</param>
		/// <returns></returns>
		public static InstallationConfiguration LoadConfiguration(string path)
		{
			// A new serializer is built per call; its type fixes the expected root element and
			// member names in the file.
			XmlSerializer serializer = new XmlSerializer(typeof(InstallationConfiguration));

			InstallationConfiguration settings = null;
			
			// When no file exists at path the method returns null instead of throwing, so callers
			// must check the result before using it.
			if (File.Exists(path))
			{
				FileStream fs = null;
				// Malformed XML or a type mismatch makes XmlSerializer throw
				// InvalidOperationException, which reaches the caller; the finally block still
				// closes the stream first.
				try
				{
					fs = new FileStream(path, FileMode.Open, FileAccess.Read);
					settings = (InstallationConfiguration)serializer.Deserialize(fs);
				}
				finally 
				{
					if (fs != null)
					{
						fs.Close();
					}
				}
			}		

			return settings;
		}
		
		/// <summary>
		///  Save configuration to file
		/// </summary>
		/// <param name="path">Full path to configuration file</param>
		public void SaveConfiguration(string path)
		{
			// Writes every serializable member of this instance to path; any exception, including
			// one from opening or writing the file, reaches the caller unchanged.
			try
			{	
				XmlSerializer serializer = new XmlSerializer(typeof(InstallationConfiguration));

				FileStream fs = null;
				try
				{
					// FileMode.Create empties an existing file at path, or creates a new one,
					// before serialization starts.
					fs = new FileStream(path, FileMode.Create, FileAccess.Write);
					serializer.Serialize(fs, this);						
				}
				finally 
				{
					if (fs != null)
					{
						// Closing in finally releases the file handle whether or not Serialize
						// succeeded.
						fs.Close();
					}
				}
			}
			catch (Exception)
			{
                throw;
			}
		}
	}

	/// <summary>
	/// One installer step to run. Type is stored as the "type" attribute of its element and must
	/// name a class and its assembly separated by one comma.
	/// </summary>
	public class InstallerClass
	{
		[XmlAttribute("type")]
		public string Type;

		public InstallerClass()
		{
		}

		/// <summary>
		/// Resolves Type in steps, each failure ending in ApplicationException: split the string,
		/// load the assembly, find the type, create it, then check that it derives from
		/// InstallationBaseClass. A new instance is created on every call.
		/// </summary>
		public InstallationBaseClass CreateInstance()
		{
			if (Type == null)
			{
				throw new ApplicationException("The installer class Type is not defined");				
			}

			string[] typeAndAssemblyName = Type.Split(',');
			if (typeAndAssemblyName.Length != 2)
			{
				throw new ApplicationException("The installer class Type is on the wrong format (should be 'type, assembly', is " + this.Type + ")");
			}
			
			string typeName = typeAndAssemblyName[0].Trim();
			string assemblyName = typeAndAssemblyName[1].Trim();
			
			// load assembly
			System.Reflection.Assembly a = System.Reflection.Assembly.Load(assemblyName);
			if (a == null)
			{
				throw new ApplicationException("Cannot load assembly with name " + assemblyName + "");
			}
			
			// create instance
			Type t = a.GetType(typeName);
			// Assembly.GetType with a single argument returns null rather than throwing when no
			// type matches; the name must be namespace-qualified and match in letter case.
			if (t == null)
			{
				throw new ApplicationException("Cannot load type " + typeName + " from assembly " + a.FullName);
			}

			// Activator.CreateInstance needs a public parameterless constructor and throws
			// MissingMethodException otherwise; an exception thrown inside that constructor
			// arrives wrapped in TargetInvocationException.
			object o = System.Activator.CreateInstance(t);
			if (o == null)
			{
				throw new ApplicationException("Cannot create instance of type " + typeName + " from assembly " + a.FullName);						
			}

			// The object is created before its base type is checked, so the constructor of a
			// wrongly configured type still runs before this check rejects it.
			if (!(o is InstallationBaseClass))
			{
				throw new ApplicationException("Wrong type: " + typeName + " from assembly " + a.FullName + " is not inherited from Se.AlteTec.Installation.InstallationBaseClass");									
			}

			return (InstallationBaseClass)o;
		}
	}
	
	/// <summary>
	/// Typed wrapper over CollectionBase. XmlSerializer treats it as a collection of InstallerClass
	/// through its Add method and int indexer, one element per item.
	/// </summary>
	public class InstallerClassList : System.Collections.CollectionBase
	{
		public InstallerClass this[int i] 
		{
			get { return (InstallerClass) List[i];}
			set { List[i] = value;}
		}
		public InstallerClassList()
		{
		}
		public int Add(InstallerClass installerClass)
		{
			return List.Add(installerClass);
		}
		/// <summary>
		/// CollectionBase validates the item and then throws ArgumentException when it is not in
		/// the list.
		/// </summary>
		public void Remove(InstallerClass installerClass)
		{
			List.Remove(installerClass);
		}
		/// <summary>
		/// Linear scan comparing references, since InstallerClass defines no equality operator;
		/// returns the first matching index, or -1 when the item is absent.
		/// </summary>
		public int GetIndex(InstallerClass installerClass)
		{
			for(int i=0; i<this.Count; i++)
			{
				if (this[i] == installerClass) 
				{
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index,InstallerClass installerClass)
		{
			List.Insert(index, installerClass);
		}
		/// <summary>
		/// CollectionBase calls these hooks before changing the list, so items added through the
		/// untyped IList interface are checked too; null fails every check because "is" is false
		/// for null.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			if (!(value is InstallerClass))
			{
				throw new ArgumentException("value must be of type InstallerClass.", "value");
			}
		}
		protected override void OnRemove(int index, object value)
		{
			if (!(value is InstallerClass))
			{
				throw new ArgumentException("value must be of type InstallerClass.", "value");
			}
		}
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is InstallerClass))
			{
				throw new ArgumentException("newValue must be of type InstallerClass.", "newValue");
			}
		}
		/// <summary>
		/// Also called by CollectionBase before inserting, setting or removing, so every change
		/// path rejects wrong types.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is InstallerClass))
			{
				throw new ArgumentException("value must be of type InstallerClass.");
			}
		}
	}
	
	/// <summary>
	/// A configuration value with one extra flag; OverwriteCurrentSetting is a public field, so
	/// XmlSerializer stores it and it stays false when its element is absent.
	/// </summary>
	public class WebConfigApplicationSetting : Se.AlteTec.Data.ApplicationConfigurationValue
	{
		public bool OverwriteCurrentSetting = false;

		public WebConfigApplicationSetting()
		{
		}
	}

	/// <summary>
	/// Same typed CollectionBase pattern as InstallerClassList, for WebConfigApplicationSetting
	/// items.
	/// </summary>
	public class WebConfigApplicationSettingList : System.Collections.CollectionBase
	{
		public WebConfigApplicationSetting this[int i] 
		{
			get { return (WebConfigApplicationSetting) List[i];}
			set { List[i] = value;}
		}
		public WebConfigApplicationSettingList()
		{
		}
		public int Add(WebConfigApplicationSetting webConfigApplicationSetting)
		{
			return List.Add(webConfigApplicationSetting);
		}
		public void Remove(WebConfigApplicationSetting webConfigApplicationSetting)
		{
			List.Remove(webConfigApplicationSetting);
		}
		/// <summary>
		/// Linear scan using this type's == comparison; returns the first match's index or -1.
		/// </summary>
		public int GetIndex(WebConfigApplicationSetting webConfigApplicationSetting)
		{
			for(int i=0; i<this.Count; i++)
			{
				if (this[i] == webConfigApplicationSetting) 
				{
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index,WebConfigApplicationSetting webConfigApplicationSetting)
		{
			List.Insert(index, webConfigApplicationSetting);
		}
		/// <summary>
		/// Rejects null and any object that is not a WebConfigApplicationSetting before
		/// CollectionBase inserts it.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			if (!(value is WebConfigApplicationSetting))
			{
				throw new ArgumentException("value must be of type WebConfigApplicationSetting.", "value");
			}
		}
		protected override void OnRemove(int index, object value)
		{
			if (!(value is WebConfigApplicationSetting))
			{
				throw new ArgumentException("value must be of type WebConfigApplicationSetting.", "value");
			}
		}
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is WebConfigApplicationSetting))
			{
				throw new ArgumentException("newValue must be of type WebConfigApplicationSetting.", "newValue");
			}
		}
		protected override void OnValidate(object value)
		{
			if (!(value is WebConfigApplicationSetting))
			{
				throw new ArgumentException("value must be of type WebConfigApplicationSetting.");
			}
		}
	}
	
	/// <summary>
	/// Name holds a slash-separated path; the two properties marked XmlIgnore split it at its last
	/// slash on each read and are never stored in the file.
	/// </summary>
	public class VirtualDirectorySettings:Se.AlteTec.Data.ApplicationConfigurationValue
	{
		[XmlIgnoreAttribute()]
		public string VirtualDirectoryName 
		{
			// Example: Name "site/app/images" gives "images". With no slash the whole Name comes
			// back. Name must be non-null or LastIndexOf throws.
			get 
			{
				int index = 0;
				if ((index = this.Name.LastIndexOf('/')) != -1)
				{
					return this.Name.Substring(index + 1);
				}
				return this.Name;
			}
		}

		[XmlIgnoreAttribute()]
		public string VirtualDirectoryParentPath 
		{
			// Example: Name "site/app/images" gives "site/app", everything before the last slash;
			// a Name ending in a slash such as "site/" gives "site".
			get 
			{
				int index = 0;
				if ((index = this.Name.LastIndexOf('/')) != -1)
				{
					return this.Name.Substring(0, index);
				}
				return this.Name;
			}
		}
				
		/// <summary>
		/// If the virtual directory already exists. Should it be recreated with the settings below?
		/// </summary>
		public bool Overwrite = false;

		/// <summary>
		/// Should it be an application?
		/// </summary>
		public bool IsApplication = false;

		/// <summary>
		/// Subfolders to create
		/// </summary>
		[XmlArray] 
		[XmlArrayItem("SubFolder")]
		public string[] SubFolders = null;
	}
	
	/// <summary>
	/// Same typed CollectionBase pattern, holding the virtual directories the configuration lists.
	/// </summary>
	public class VirtualDirectorySettingsList : System.Collections.CollectionBase
	{
		public VirtualDirectorySettings this[int i] 
		{
			get { return (VirtualDirectorySettings) List[i];}
			set { List[i] = value;}
		}
		public VirtualDirectorySettingsList()
		{
		}
		public int Add(VirtualDirectorySettings virtualDirectorySettings)
		{
			return List.Add(virtualDirectorySettings);
		}
		public void Remove(VirtualDirectorySettings virtualDirectorySettings)
		{
			List.Remove(virtualDirectorySettings);
		}
		/// <summary>
		/// Linear scan using this type's == comparison; returns the first match's index or -1.
		/// </summary>
		public int GetIndex(VirtualDirectorySettings virtualDirectorySettings)
		{
			for(int i=0; i<this.Count; i++)
			{
				if (this[i] == virtualDirectorySettings) 
				{
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index, VirtualDirectorySettings virtualDirectorySettings)
		{
			List.Insert(index, virtualDirectorySettings);
		}
		protected override void OnInsert(int index, object value)
		{
			if (!(value is VirtualDirectorySettings))
			{
				throw new ArgumentException("value must be of type VirtualDirectorySettings.", "value");
			}
		}
		protected override void OnRemove(int index, object value)
		{
			if (!(value is VirtualDirectorySettings))
			{
				throw new ArgumentException("value must be of type VirtualDirectorySettings.", "value");
			}
		}
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is VirtualDirectorySettings))
			{
				throw new ArgumentException("newValue must be of type VirtualDirectorySettings.", "newValue");
			}
		}
		/// <summary>
		/// Called by CollectionBase before every insert, set and remove, so null and objects of
		/// other types never enter the list.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is VirtualDirectorySettings))
			{
				throw new ArgumentException("value must be of type VirtualDirectorySettings.");
			}
		}
	}
}
