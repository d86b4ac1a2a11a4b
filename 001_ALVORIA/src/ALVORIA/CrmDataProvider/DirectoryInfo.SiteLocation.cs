/*
 * Resolves, and creates when needed, the SharePoint address that holds a CRM record's documents,
 * and turns free text into names usable in SharePoint paths. GetSPSSiteLocation first looks for a
 * stored URL in the site configuration entity. If there is none, it builds a folder name from the
 * record's notes field through decodeText and makes it unique with getRandom2ndLevelSite. It then
 * asks the upload web service to generate sites under a configured drive, under the parent
 * record's location, or under the default sites location, tried in that order. GetStringAsFileName
 * chooses a naming method from two configuration sources and passes the conversion to
 * VerifyFileOrFolderNameRules.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services.Protocols;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using System.IO.Pipes;
using System.Windows.Forms;
using WebApp = System.Web.HttpApplication;
using System.Net.Security;
using DirectoryServicesAD = System.DirectoryServices;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using Microsoft.Xrm.Tooling.Connector;
using Microsoft.Xrm.Sdk.Messages;
using System.ServiceModel;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider
{
  public partial class DirectoryInfo
  {
    /// <summary>
    /// Returns a URL string and does not let an exception escape. Any exception that reaches the
    /// outermost handler becomes text beginning with "Ошибка: " followed by the message, so callers
    /// must inspect the text rather than catch. A URL returned straight from a successful
    /// GenerateSite call never gets the document library appended, even for
    /// ReturnType.PathWithDocLib.
    /// </summary>
    public string GetSPSSiteLocation(Guid id, string type, ReturnType returnType)
    {
      string sPUrl = string.Empty;
      string SiteRoot = string.Empty;

      // A new service object is made on each call; its Credentials, Url and optional Proxy are all
      // set before any remote call below.
      global::CrmDataProvider.SharepointDocMan.UploadFile uploadDocService = new global::CrmDataProvider.SharepointDocMan.UploadFile();

      // When ffg is set, fey is replaced by a credential built from fez, ffa and ffb, in the
      // NetworkCredential order user name, password, domain. Otherwise the existing fey is used
      // unchanged.
      if (ffg)
      {
        fey = new NetworkCredential(fez, ffa, ffb);
      }

      uploadDocService.Credentials = fey;

      string sSite = string.Empty;
      // Only the exact value "http:" selects plain HTTP; any other value, including an empty one,
      // gives https.
      if (fer == "http:")
      {
        sSite = "http://";
      }
      else
      {
        sSite = "https://";
      }
      sSite += GetSPSServerName();
      // SiteRoot is captured before "/sites/storage" is appended. Later it is stripped from
      // absolute URLs to make the relative paths passed to GenerateSite.
      SiteRoot = sSite;
      sSite += "/sites/storage";
      uploadDocService.Url = sSite;

      if (ManagedConnection.Instance.InitParameters.UseWebProxy)
      {
        // The proxy is built from the proxy settings (address or proxy script).
        uploadDocService.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
      }

      try
      {
        if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
        {
          ManagedConnection.Instance.DebugMsg("===========================");
          ManagedConnection.Instance.DebugMsg("  id:   " + id.ToString());
          ManagedConnection.Instance.DebugMsg("  type: " + type);
        }

        string CRMSNServerURL = string.Empty;
        bool CRMFound = false;

        //Создание запроса на выборку
        try
        {
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Попытка извлечения адреса доступа к SPS из CRM ##");
          }

          // The id is written in "D" format and uppercased, for example
          // "3F2504E0-4F89-11D3-9A0C-0305E82C3301", so pan_globalid must be stored in exactly that
          // text form to match.
          ConditionExpression myCondition1 = new ConditionExpression();
          myCondition1.AttributeName = "pan_globalid";
          myCondition1.Operator = ConditionOperator.Equal;
          myCondition1.Values.Add(id.ToString("D").ToUpper());

          ConditionExpression myCondition2 = new ConditionExpression();
          myCondition2.AttributeName = "pan_recordtype";
          myCondition2.Operator = ConditionOperator.Equal;
          myCondition2.Values.Add(type);

          FilterExpression filter = new FilterExpression();
          filter.FilterOperator = LogicalOperator.And;
          filter.Conditions.Add(myCondition1);
          filter.Conditions.Add(myCondition2);

          QueryExpression query = new QueryExpression();
          query.EntityName = SiteConfigEntityName;
          query.ColumnSet = new ColumnSet(true);
          query.Criteria = filter;

          RetrieveMultipleRequest multipleRequest = new RetrieveMultipleRequest();
          multipleRequest.Query = query;

          //Выполняем запрос к CRM
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##/ Выполняем запрос к CRM ##");
          }
          RetrieveMultipleResponse response =
        (RetrieveMultipleResponse)fek.CrmCommunicator.Execute(multipleRequest);

          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##/ Количество полученных записей: " + response.EntityCollection.Entities.Count.ToString());
          }

          // Only exactly one match counts as found; zero or several matches fall through to the
          // notes-based path below.
          if (response.EntityCollection.Entities.Count == 1)
          {
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Получена ссылка");
            }
            try
            {
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("##/ Попытка выгрузить значение поля effi_documenturl");
              }

              // If the key is absent, the indexer throws. The catch below only logs it, so
              // CRMFound stays false and site generation runs instead.
              CRMSNServerURL = (string)response.EntityCollection.Entities[0].Attributes["effi_documentlocation.effi_documenturl"];
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("##  Получен адрес драйве в SharePoint: " + CRMSNServerURL);
              }
              CRMFound = true;
            }
            catch (Exception err)
            {
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("### Значение поля effi_documenturl не выгружено: " + err.Message);
              }
            }
          }
        }
        catch (SoapException ex)
        {
          // Lookup failures are only logged and execution continues with CRMFound false, so an
          // unreachable CRM leads to site generation rather than to an error string.
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##### Исключение в operator Soap: " + ex.Message + "/" + ex.Detail.OuterXml);
          }
        }
        catch (Exception ex)
        {
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##### Исключение в operator: " + ex.Message);
          }
        }
        //Обработка результата операции запроса к CRM
        if (CRMFound)
        {
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Результат операции в CRMFound как TRUE");
          }
          if (returnType == ReturnType.PathWithDocLib)
          {
            //получим имя библиотеки локального типа
            string localDocLib = ReadSetting("documentlibraryname." + type);
            if (string.IsNullOrEmpty(localDocLib))
            {
              localDocLib = ReadSetting("commonspsdeflibraryname");
            }
            CRMSNServerURL = CRMSNServerURL.TrimEnd(new char[] { '/' }) + "/" + localDocLib;
            //добавим пользователя, если необходимо
            if (ffg)
            {
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("## Добавление прав доступа: " + CRMSNServerURL);
              }

              // This runs only when ffg is set. It is applied to the library URL, not the site
              // URL, with ffh and "Read".
              uploadDocService.AddSecurity(CRMSNServerURL, ffh, "Read");
            }
          }
          sPUrl = CRMSNServerURL;
        }
        else
        {
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Результат операции в CRMFound как FALSE, SPS извлекается из 'заметок'");
          }
          string description;
          string getNotesFetchXml;
          string DefaultSiteRoot;
          string url;
          string tryCreate;
          string unmanagedChk;

          // Names the record attribute whose text becomes the folder name; "notetext" is used when
          // no per-type setting exists.
          string nodeName = ReadSetting("notesfieldname." + type);
          if (nodeName == string.Empty)
          {
            nodeName = "notetext";
          }

          // Only type is escaped before it goes into the FetchXML attributes; quotes and angle
          // brackets become XML entities.
          string safeType = System.Security.SecurityElement.Escape(type);

          //извлечение описания записи
          string fileDescriptionX = "<fetch mapping='logical'>";
          fileDescriptionX = fileDescriptionX + "<entity name='" + safeType + "'>";
          fileDescriptionX = fileDescriptionX + "<attribute name='" + nodeName + "' />";
          fileDescriptionX += "<filter type='and'>";
          // The key attribute name is formed as type + "id", following the CRM primary key
          // convention, so "account" filters on "accountid".
          fileDescriptionX = fileDescriptionX + "<condition attribute='" + safeType + "id' operator='eq' value='" + id.ToString() + "' />";
          fileDescriptionX += "</filter>";
          fileDescriptionX += "</entity>";
          fileDescriptionX += "</fetch>";
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## fetchXml: " + fileDescriptionX);
          }

          description = string.Empty;
          getNotesFetchXml = string.Empty;

          try
          {
            description = fek.CrmCommunicator.Fetch(fileDescriptionX, false, null);
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Получен xml файла записи: " + description);
            }

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(description);

            // Takes the first matching element whose text goes through decodeText without
            // throwing; break stops at it, and a throwing node is skipped to the next.
            foreach (XmlNode xn in xml.GetElementsByTagName(nodeName))
            {
              try
              {
                getNotesFetchXml = xn.InnerText;
                getNotesFetchXml = decodeText(getNotesFetchXml);
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Извлечен путь к xml: " + getNotesFetchXml);
                }
                break;
              }
              catch { }
            }
          }
          catch (Exception ex)
          {
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("##### Ошибка при извлечении Файлов: " + ex.Message);
            }
          }

          // Used when the fetch failed, returned no element or the text was empty after decoding.
          // The "D" format contains no braces, so the result is just the uppercased GUID.
          if (string.IsNullOrEmpty(getNotesFetchXml))
          {
            //значение по-умолчанию - ключ записи без фигурных скобок
            getNotesFetchXml = id
              .ToString("D")
              .ToUpper()
              .Replace("{", string.Empty)
              .Replace("}", string.Empty);
          }

          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Попытка извлечения названия локального типа ОЗ");
          }

          // recordType names the intermediate type-level site in the parent and default branches;
          // it falls back to the entity name itself.
          string recordType = ReadSetting("recordtype." + type);
          if (string.IsNullOrEmpty(recordType))
          {
            recordType = type;
          }

          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##Получен название локального типа ОЗ: " + recordType);
          }

          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Попытка извлечения адреса драйв из метаданных и установок конфига");
          }
          string drivename = ReadSetting("sharepointdefaultsitesdrivename." + type);
          string webname = ReadSetting("sharepointdefaultsiteswebname." + type);
          string sitedoclib = ReadSetting("sitedocumentlibraryname." + type);
          string doclibcrm = ReadSetting("documentlibraryname." + type);
          // sendcrmsite defaults to true. A non-empty setting must be text that Convert.ToBoolean
          // accepts ("true" or "false", any case). Anything else throws FormatException, which
          // reaches the outer catch and yields the error string.
          string sharepointdefaultsendcrmsite = ReadSetting("sharepointdefaultsendcrmsite");
          bool sendcrmsite = true;
          if (sharepointdefaultsendcrmsite != string.Empty)
          {
            sendcrmsite = Convert.ToBoolean(sharepointdefaultsendcrmsite);
          }
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("   Имя драйв:" + drivename);
            ManagedConnection.Instance.DebugMsg("   Имя Web:" + webname);
            ManagedConnection.Instance.DebugMsg("   Url драйв:" + sitedoclib);
            ManagedConnection.Instance.DebugMsg("   Библиотека:" + doclibcrm);
          }

          //Если значение из конфига существует:
          if (!string.IsNullOrEmpty(drivename))
          {
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("##Значения из конфига для создания сайта существуют");
            }
            DefaultSiteRoot = drivename.TrimEnd(new char[] { '/' }) + "/" + getNotesFetchXml;
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Сформирован URL-значение: " + DefaultSiteRoot);
            }
            // Picks a name that File_Folder_Exists does not report, appending " №n" when needed.
            DefaultSiteRoot = getRandom2ndLevelSite(DefaultSiteRoot);
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Уникальный URL-значение: " + DefaultSiteRoot);
            }
            tryCreate = uploadDocService.GenerateSite(SiteRoot, DefaultSiteRoot.Replace(SiteRoot + "/", string.Empty), getNotesFetchXml, getNotesFetchXml,
              SharePointLcid, sendcrmsite, false, sitedoclib, doclibcrm
            );

            // Success is recognised only by a result starting with "http", ignoring case. Any
            // other text, including an error message, is treated as "not created".
            if (tryCreate.ToLower().StartsWith("http"))
            {
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("## Созданы сайты:" + tryCreate);
              }
              sPUrl = tryCreate;
              return sPUrl;
            }
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Создание сайтов не состоялось");
            }
            // When generation gives no URL, the computed address is passed to SetLocationAddress
            // for this record. The address is then returned with doclibcrm appended and, with ffg,
            // read access added.
            SetLocationAddress(id, type, DefaultSiteRoot);
            if (returnType == ReturnType.PathWithDocLib)
            {
              DefaultSiteRoot = DefaultSiteRoot.TrimEnd(new char[] { '/' }) + "/" + doclibcrm;
              //добавим пользователя, если необходимо
              if (ffg)
              {
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Добавление прав доступа: " + DefaultSiteRoot);
                }

                uploadDocService.AddSecurity(DefaultSiteRoot, ffh, "Read");
              }
            }
            sPUrl = DefaultSiteRoot;
            return sPUrl;
          }
          //... извлечем название поля для хранения имени корневого сайта из CRM...
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Попытка извлечения адреса драйв из метаданных");
          }
          // Parent branch: the setting names a lookup field on the record; its target record's
          // location becomes the base for this record's site.
          string FieldName3 = ReadSetting("recordfieldwithfoldername." + type);
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##Получен  параметр из метаданных: " + FieldName3);
          }
          //если существует имя поля
          if (!string.IsNullOrEmpty(FieldName3))
          {
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Получен параметр из метаданных существует");
            }
            try
            {
              Guid FieldValue3 = Guid.Empty;
              string FieldValueType3 = string.Empty;
              //вытаскиваем ид родительской записи
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("## Попытка извлечения ID из параметра метаданных: " + FieldName3);
              }
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("## +запрос");
              }
              // Fetches only the lookup column. A missing record or a call failure throws into the
              // catch blocks below, and control moves on to the default-location branch.
              Entity entityL = fek.CrmCommunicator.Retrieve(type, id, new ColumnSet(new string[] { FieldName3 }));
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("## -запрос");
              }
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("## +foreach");
              }
              // An unset lookup leaves FieldValue3 empty, which skips to the default branch. A
              // value that is not an EntityReference makes the "as" cast null, and the resulting
              // exception is caught below with the same outcome.
              foreach (KeyValuePair<string, object> pair in entityL.Attributes)
              {
                if (pair.Key == FieldName3)
                {
                  FieldValue3 = (pair.Value as EntityReference).Id;
                  FieldValueType3 = (pair.Value as EntityReference).LogicalName;
                }
              }
              if (FieldValue3 != Guid.Empty)
              {
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## -foreach");
                  ManagedConnection.Instance.DebugMsg("## Получен ID-значение по CRM-параметру");
                }

                // The parent's location comes from the two-argument GetSPSSiteLocation overload,
                // called with the parent id and its entity logical name.
                url = GetSPSSiteLocation(FieldValue3, FieldValueType3);

                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Получен URL-значение по CRM-параметру: " + url);
                }
                // Adds a type-level level under the parent, for example ".../PARENT" plus
                // "contract" gives ".../PARENT/contract", with recordType as the segment.
                url = url.TrimEnd(new char[] { '/' }) + "/" + recordType;
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Сформирован URL-значение: " + url);
                }
                // Tries to create the type-level site. The result is only logged, and the record
                // site below is attempted either way.
                unmanagedChk = uploadDocService.GenerateSite(SiteRoot, (url).Replace(SiteRoot + "/", string.Empty), recordType, recordType, SharePointLcid, sendcrmsite, false,
                ReadSetting("commonspsdoclibraryname"), ReadSetting("commonspsdeflibraryname"));
                if (unmanagedChk.ToLower().StartsWith("http") && CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Создан ОЗ-сайт: " + unmanagedChk);
                }

                // Appends the record folder name under the type-level site, so the final address
                // is parent/recordType/name before uniqueness is applied.
                url = url.Trim(new char[] { '/' }) + "/" + getNotesFetchXml;
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Сформирован URL-значение: " + url);
                  ManagedConnection.Instance.DebugMsg("## Проверка существования папки");
                }
                url = getRandom2ndLevelSite(url);
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Декодирован URL-значение: " + url);
                }
                tryCreate = uploadDocService.GenerateSite(SiteRoot, (url).Replace(SiteRoot + "/", string.Empty), getNotesFetchXml, getNotesFetchXml, SharePointLcid, sendcrmsite, false,
                  ReadSetting("commonspsdoclibraryname"), ReadSetting("commonspsdeflibraryname")
                );
                if (tryCreate.ToLower().StartsWith("http"))
                {
                  if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                  {
                    ManagedConnection.Instance.DebugMsg("## Созданы сайты:" + tryCreate);
                  }
                  sPUrl = tryCreate;
                  return sPUrl;
                }
                if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
                {
                  ManagedConnection.Instance.DebugMsg("## Создание сайтов не состоялось");
                }
                // Same fallback as the drive branch, but the library appended comes from
                // commonspsdeflibraryname and no access is added.
                SetLocationAddress(id, type, url);
                if (returnType == ReturnType.PathWithDocLib)
                {
                  url = url.TrimEnd(new char[] { '/' }) + "/" + ReadSetting("commonspsdeflibraryname");
                }
                sPUrl = url;
                return sPUrl;
              }
            }
            catch (SoapException ex)
            {
              // Errors in the parent branch are only logged; execution continues with the
              // default-location branch below rather than returning.
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("##### Исключение в operator Soap 2: " + ex.Message + "/" + ex.Detail.OuterXml);
              }
            }
            catch (Exception ex)
            {
              if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
              {
                ManagedConnection.Instance.DebugMsg("##### Исключение в operator 2: " + ex.Message);
              }
            }
          }
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Попытка создания сайта по значениям по умолчанию");
          }

          // Default branch, reached when no drive name is set and the parent branch did not
          // return. The address is sharepointdefaultsiteslocation/recordType/name, with the common
          // library settings.
          string sharepointdefaultsiteslocation = ReadSetting("sharepointdefaultsiteslocation");
          string doclibcrm2 = ReadSetting("commonspsdoclibraryname");
          string deflibcrm2 = ReadSetting("commonspsdeflibraryname");
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("   Расположение сайтов:" + sharepointdefaultsiteslocation);
            ManagedConnection.Instance.DebugMsg("   Библиотека CRM:" + doclibcrm2);
            ManagedConnection.Instance.DebugMsg("   Библиотека по умолчанию:" + deflibcrm2);
          }

          DefaultSiteRoot = sharepointdefaultsiteslocation.TrimEnd(new char[] { '/' }) + "/" + recordType;
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Сформирован URL-значение: " + DefaultSiteRoot);
          }
          // The type-level site result is only logged; a failure here does not stop creation of
          // the record site.
          unmanagedChk = uploadDocService.GenerateSite(SiteRoot, (DefaultSiteRoot).Replace(SiteRoot + "/", string.Empty), recordType, recordType, SharePointLcid, sendcrmsite, false,
          doclibcrm2, deflibcrm2);
          if (unmanagedChk.ToLower().StartsWith("http") && CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Создан ОЗ-сайт: " + unmanagedChk);
          }

          DefaultSiteRoot = DefaultSiteRoot.Trim(new char[] { '/' }) + "/" + getNotesFetchXml;
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##Получен путь: " + DefaultSiteRoot);
          }
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Проверка существования папки");
          }
          DefaultSiteRoot = getRandom2ndLevelSite(DefaultSiteRoot);
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Декодирован URL-значение: " + DefaultSiteRoot);
          }
          // Same success test as the other branches: a result starting with "http" is returned
          // unchanged.
          tryCreate = uploadDocService.GenerateSite(SiteRoot, (DefaultSiteRoot).Replace(SiteRoot + "/", string.Empty), getNotesFetchXml, getNotesFetchXml, SharePointLcid, sendcrmsite, false,
            doclibcrm2, deflibcrm2);
          if (tryCreate.ToLower().StartsWith("http"))
          {
            if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
            {
              ManagedConnection.Instance.DebugMsg("## Созданы сайты:" + tryCreate);
            }
            sPUrl = tryCreate;
            return sPUrl;
          }
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("## Создание сайтов не состоялось");
          }
          // Without a generated URL, the computed address is passed to SetLocationAddress. With
          // PathWithDocLib it is returned with commonspsdeflibraryname appended.
          SetLocationAddress(id, type, DefaultSiteRoot);
          if (returnType == ReturnType.PathWithDocLib)
          {
            DefaultSiteRoot = DefaultSiteRoot.TrimEnd(new char[] { '/' }) + "/" + deflibcrm2;
          }
          sPUrl = DefaultSiteRoot;
        }
      }
      catch (Exception ex)
      {
        // Catches whatever the inner handlers let through, such as failures of GenerateSite,
        // SetLocationAddress or the Convert.ToBoolean call.
        if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
        {
          ManagedConnection.Instance.DebugMsg("##### Ошибка :" + ex.Message + " stack = " + ex.StackTrace);
        }
        if (ex is SoapException)
        {
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##### Ошибка Soap: " + ex.Message + " stack = " + ((SoapException)ex).Detail.OuterXml);
          }
        }
        // The error message becomes the return value, so a caller that treats the result as a URL
        // receives this text instead.
        sPUrl = "Ошибка: " + ex.Message;
      }
      return sPUrl;
    }

    /// <summary>
    /// Strips characters that cannot appear in a path segment; the replacements run in sequence, so
    /// order matters.
    /// </summary>
    private static string decodeText(string a)
    {
      string b = a;
      // Example: "Contract: A/B\r\n" loses "/" to give "Contract: AB\r\n", then ":" becomes "=>"
      // and the line break is removed, giving "Contract=> AB". Runs of dots are cut pairwise from
      // the left, so "a...b" becomes "a.b". "}" becomes ")", only "\r\n" and "\n" are removed (a
      // lone "\r" stays), and leading underscores are trimmed last.
      return b.Replace("%", string.Empty)
      .Replace("/", string.Empty)
      .Replace("\\", string.Empty)
      .Replace("?", string.Empty)
      .Replace("#", string.Empty)
      .Replace("~", string.Empty)
      .Replace("&", string.Empty)
      .Replace("OData\\", string.Empty)
      .Replace("..", string.Empty)
      .Replace("*", string.Empty)
      .Replace("\"", string.Empty)
      .Replace("<", string.Empty)
      .Replace(">", string.Empty)
      .Replace("|", string.Empty)
      .Replace(":", "=>")
      .Replace('}', ')')
      .Replace("\r\n", string.Empty)
      .Replace("\n", string.Empty)
      .TrimStart(new char[] { '_' });
    }

    #region Fill via GetStringAsFileName
    /// <summary>
    /// Возвращает текст, который можно использовать в качестве имени файла или папки (в пути SharePoint).
    /// </summary>
    /// <param name="text">Текст, который необходимо привести в соответствие с правилами именования</param>
    /// <param name="isfolder">Является ли имя, к которому приводится текст, именем папки или же файла</param>
    /// <returns></returns>
    [MethodName("GetStringAsFileName")]
    public string GetStringAsFileName(string text, bool isfolder)
    {
      // dbg is set only while debugging is active. Every later use checks both the flag and dbg
      // for null, so a flag that changes mid-call does not dereference null.
      IDebugger dbg = null;
      if (Debugger.DebuggingIsActive)
      {
        dbg = Debugger.UserDebugger.StartMemberDebugging("GetStringAsFileName", null);
      }

      string debugstr_out = String.Empty;
      string result = null;

      try
      {
        string sharepointConfigString = null;
        string sharepointMethod = string.Empty;

        try
        {
          if (fem != null)
          {
            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Получаем признак шаблона имени из динамического конфига");

            // fem is consulted first, and only when it is not null. A value equal to the key name
            // "NameAsUrlMethod" is treated like an empty one, and fel is consulted instead.
            sharepointConfigString = fem.GetValue("pta", "NameAsUrlMethod", false);
          }

          if (!string.IsNullOrEmpty(sharepointConfigString) && sharepointConfigString != "NameAsUrlMethod")
          {
            sharepointMethod = sharepointConfigString;
          }
          else
          {
            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Получаем признак шаблона имени из конфига плагинов");

            sharepointConfigString = fel.GetValue("pta", "NameAsUrlMethod");
            if (!string.IsNullOrEmpty(sharepointConfigString) && sharepointConfigString != "NameAsUrlMethod")
            {
              sharepointMethod = sharepointConfigString;
            }
          }
        }
        catch (Exception ex)
        {
          // Configuration errors are logged only. sharepointMethod keeps its empty default and the
          // conversion still runs with it.
          if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Ошибка при получении объекта-отображения из конфигов");

          if (Debugger.DebuggingIsActive && dbg != null)
          {
            dbg.Error(ex);
            for (System.Exception innerex = ex.InnerException; innerex != null; innerex = innerex.InnerException)
            {
              dbg.InnerError(innerex);
            }

            dbg.LastException = ex;
          }
        }

        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Маппинговый объект: " + sharepointMethod);

        // The actual renaming is done by VerifyFileOrFolderNameRules, given the text, the folder
        // flag and the chosen method, which may be empty.
        result = NORVIRA.SharePointConnection.VerifyFileOrFolderNameRules(text, isfolder, sharepointMethod);

        // debugstr_out is built only in debug mode; the finally block hands it to
        // StopMemberDebugging.
        if (Debugger.DebuggingIsActive && dbg != null)
        {
          if (result != null)
          {
            debugstr_out = "Result: " + result.ToString();
          }
          else
          {
            debugstr_out = "Result: null";
          }
        }

        return result;
      }
      catch (Exception ex)
      {
        if (Debugger.DebuggingIsActive && dbg != null)
        {
          dbg.Error(ex);
          for (System.Exception innerex = ex.InnerException; innerex != null; innerex = innerex.InnerException)
          {
            dbg.InnerError(innerex);
          }

          dbg.LastException = ex;
        }

        // With ThrowOnException the exception propagates; otherwise null is returned. The finally
        // block still closes the debug scope in both cases.
        if (Debugger.ThrowOnException) throw ex;

        if (Debugger.DebuggingIsActive && dbg != null)
        {
          if (result != null)
          {
            debugstr_out = "Exception, result: not null";
          }
          else
          {
            debugstr_out = "Exception, result: null";
          }
        }

        return null;
      }
      finally
      {
        if (Debugger.DebuggingIsActive && dbg != null)
        {
          dbg.StopMemberDebugging(debugstr_out);
        }
      }
    }
    #endregion

    /// <summary>
    /// Returns vehicle unchanged when File_Folder_Exists reports it absent; otherwise returns the
    /// first free variant with " №n" appended.
    /// </summary>
    private string getRandom2ndLevelSite(string vehicle)
    {
      if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
      {
        ManagedConnection.Instance.DebugMsg("##/// MassOne getRandom2ndLevelSite ///" + vehicle);
      }
      string url = vehicle;
      try
      {
        if (!File_Folder_Exists(vehicle))
        {
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##/// massive getRandom2ndLevelSite chk2 ///");
          }
          return vehicle;
        }
        if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
        {
          ManagedConnection.Instance.DebugMsg("##/// massive getRandom2ndLevelSite chk1 ///");
        }
        int i = 0;
        // Counts upward from 1. If ".../ABC" and ".../ABC №1" exist but ".../ABC №2" does not,
        // ".../ABC №2" is returned. There is no upper limit on attempts.
        do
        {
          i = i + 1;
          url = vehicle + " №" + i.ToString();
          if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
          {
            ManagedConnection.Instance.DebugMsg("##/// massive getRandom2ndLevelSite " + url);
          }
        } while (File_Folder_Exists(url));
      }
      catch (Exception ex)
      {
        // On an exception, url still holds the input (if the first check threw) or the candidate
        // whose check threw. That value is returned without further checking.
        if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
        {
          ManagedConnection.Instance.DebugMsg("##/// massive getRandom2ndLevelSite error: " + ex.Message);
        }
      }
      if (CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive)
      {
        ManagedConnection.Instance.DebugMsg("##/// massive getRandom2ndLevelSite result: " + url);
      }
      return url;
    }
  }
}
