/*
 * Converts AddInfo data between XML documents and a flat XML_Arr structure, using an XSD whose
 * elements carry custom x: attributes. Read_XSD walks every schema element marked x:incd and
 * builds one field descriptor each, with limits, patterns and value lists. read_XML then fills
 * those descriptors from a data document: the record with recn 0 and prcn 0 is written in place,
 * and every other record is cloned and appended. Read chains the two reads, and made_Output_XML
 * rebuilds a data document in schema order through CreateMyNode and CreateNode. The validate
 * overloads check a document against a schema and leave the messages in ValidatingErrors.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Schema;

namespace AddInfo
{
	class XML_
	{
		/// <summary>
		/// Overwritten by every validate call that reaches validation; it keeps its old text when
		/// validate returns early on unparsable XML.
		/// </summary>
		public string ValidatingErrors = "";
		public bool validate(XmlDocument XML, string xsd) {
			XmlValidator xmlV = new XmlValidator();
			XmlSchema isxd;
			// The schema is added only when the document has none, so later calls reuse the first
			// schema and ignore xsd.
			if (XML.Schemas.Count == 0) {
				isxd = xmlV.GetSchema(xsd);
				XML.Schemas.Add(isxd);
			}
			bool RESULT = xmlV.Validate(XML);
			ValidatingErrors = xmlV.Errors;
			return RESULT;
		}
		public bool validate(string xml, string xsd, out XmlDocument document) {
			XmlValidator xmlV = new XmlValidator();
			document = new XmlDocument();
			try {
				document.LoadXml(xml);
			} catch 
			{
				// On malformed XML the out document is the empty new XmlDocument, and false is
				// returned without any validation.
				TextTools.Alert("Не корректный xml документ");
				return false;
			}
			System.Xml.Schema.XmlSchema isxd = xmlV.GetSchema(xsd);
			document.Schemas.Add(isxd);
			bool RESULT = xmlV.Validate(document);
			ValidatingErrors = xmlV.Errors;
			return RESULT;
		}

		/// <summary>
		/// Чтение структуры Addinfo из *.xsd файла
		/// </summary>
		/// <returns>Массив со структурой AddInfo</returns>
		public XML_Arr Read_XSD(XmlDocument document, bool DoNotEdit) {
		
			string INND = null;
			string CURR = null;
			string PRNT = null;
			string TYPE = null;
			string INDS = null;
			int IMIC = 0;
			string INTM = null;

			string PATR = null;
			string PATN = "";
			string IDEF = null;
			bool EDTB = true;
			bool RCNC = false;
			string[] text = new string[0];
			string[] code_n = new string[0];
			string[] text_n = new string[0];
			XML_Arr xml_array = new XML_Arr();
			// The xs and x prefixes must be registered here for the XPath queries below; x queries
			// match only attributes in the namespace bound to x.
			XmlNamespaceManager XMLNSM = new System.Xml.XmlNamespaceManager(document.NameTable);
			XMLNSM.AddNamespace("xs", @"http://www.w3.org/2001/XMLSchema");
			XMLNSM.AddNamespace("x", "XX");
			XmlNodeList NODES;
			XmlNodeList mb_nodes;

			XmlElement root = document.DocumentElement;

			int maxLength_dop_el = 2000;
			int maxLength = 256;
			try
			{
				// The longString and shortString maxLength facets override the defaults of 2000
				// and 256; if either is missing or not numeric, the default stays.
				maxLength_dop_el = Convert.ToInt32(root.SelectNodes("//*[@name=\"longString\"]//xs:maxLength", XMLNSM)[0].Attributes.GetNamedItem("value").Value);
			} 
			catch
			{}
			try
			{
				string s = root.SelectNodes("//*[@name=\"shortString\"]//xs:maxLength", XMLNSM)[0].Attributes.GetNamedItem("value").Value;
				maxLength = Convert.ToInt32(s);
			}
			catch
			{ }

			try
			{
				//Вытаскиваем все элементы, у которых есть атрибуты INDЕСЕ, CURRENT и CONTENT_TYPE 
				NODES = root.SelectNodes("//*[@x:incd]", XMLNSM);
				// Each schema element carrying x:incd becomes one descriptor, and the value arrays
				// are reset so lists from the previous element do not leak in.
				for (int i = 0; i < NODES.Count; i++) {
					text = new string[0];
					code_n = new string[0];
					text_n = new string[0];

					try
					{
						//Читаем ID - идентификационный номер 
						INND = NODES.Item(i).Attributes.GetNamedItem("x:incd").Value;
					} 
					catch 
					{
						TextTools.Alert("Обязательный атрибут incd не задан в схеме ");
						// A missing required attribute aborts the whole read with null; read_XML
						// then also returns null.
						return null;
					}
					try
					{
						//Читаем CURRENT - идентификационный номер данного AddInfo
						CURR = NODES.Item(i).Attributes.GetNamedItem("x:crnt").Value;
					} 
					catch
					{
						TextTools.Alert("Обязательный атрибут crnt не задан в схеме ");
						return null;
					}
					try
					{
						//Читаем PARENT - ссылка на родительский AddInfo 
						PRNT = NODES.Item(i).Attributes.GetNamedItem("x:prnt").Value;
					}
					catch
					{
						TextTools.Alert("Обязательный атрибут prnt не задан в схеме ");
						return null;
					}
					try
					{
						//Читаем INDEX - порядковый номер DOP в структуре и в окне ДОП 
						INDS = NODES.Item(i).Attributes.GetNamedItem("x:inds").Value;
					}
					catch
					{
						TextTools.Alert("Обязательный атрибут inds не задан в схеме ");
						return null;
					}
					try
					{
						//Читаем MASK_IND - маскирующий индекс
						IMIC = Convert.ToInt16(NODES.Item(i).Attributes.GetNamedItem("x:imic").Value);
					}
					catch
					{
						// x:imic is optional, and a missing or non-numeric value means a mask of
						// 0.
						IMIC = 0;
					}
					try
					{
						//Читаем тип элемента DEVL - Используй-Виртуальный Атрибут(FIXED TYPE) 
						IDEF = NODES.Item(i).Attributes.GetNamedItem("x:devl").Value;
					}
					catch
					{
						IDEF = null;
					}
					try
					{
						//Читаем LABEL_NAME - имя доп.поля, которое будет отображено в окне ДОП 
						INTM = NODES.Item(i).Attributes.GetNamedItem("x:intm").Value;
					}
					catch
					{
						INTM = "";
					}
					//Читаем CONTENT_TYPE - тип содержимого доп.поля
					TYPE = NODES.Item(i).Attributes.GetNamedItem("type").Value;

					//Вытаскиваем из схемы возможные значения
					if (TextTools.isReg(@"^(en_|l_)", TYPE)) {
						mb_nodes = root.SelectNodes("//*[@name=\"" + TYPE + "\"]//xs:enumeration", XMLNSM);
						for (int j = 0; j < mb_nodes.Count; j++) {
							code_n = TextTools.ADD(code_n, mb_nodes.Item(j).Attributes.GetNamedItem("value").Value);
							try
							{
								// When an enumeration has no x:text, the codes are used as display
								// texts.
								text_n = TextTools.ADD(text_n, mb_nodes.Item(j).Attributes.GetNamedItem("x:text").Value);
							}
							catch
							{
								text_n = code_n;	
							}
						}
					}
					//Вытаскиваем из схемы шаблон для ввода
					if (TextTools.isReg(@"^sh_", TYPE)) {
						mb_nodes = root.SelectNodes("//*[@name=\"" + TYPE + "\"]//xs:pattern", XMLNSM);


						try
						{
							// A missing pattern only raises an alert, and reading carries on with
							// the next attribute.
							PATR = mb_nodes.Item(0).Attributes.GetNamedItem("value").Value;
						}
						catch
						{
							TextTools.Alert("В определении типа " + TYPE + " не найден обязательный атрибут \"value\"");
						}
						//Маска
						try
						{
							PATN = mb_nodes.Item(0).Attributes.GetNamedItem("x:type").Value;
						}
						catch
						{
							PATN = "";
						}
					}
					//Вытаскиваем значения для Библиографии и реестра возможных значений
					if (TextTools.isReg(@"^B_|^L_", TYPE, RegexOptions.None)) {
						mb_nodes = root.SelectNodes("//*[@name=\"" + TYPE + "\"] //xs:element [@name=\"Info\"]", XMLNSM);
						// Each Info element overwrites both arrays, so the last one wins; for
						// example, x:multi "a;b" gives text_n {"a","b"}.
						for (int j = 0; j < mb_nodes.Count; j++) {
							string c; c = mb_nodes.Item(j).Attributes.GetNamedItem("x:multi").Value;

							text_n = c.Split(';');

							string tem;
							tem = mb_nodes.Item(j).Attributes.GetNamedItem("x:multiCode").Value;
							code_n = tem.Split(';');
						}
					}
					//если значений нет, то ставим значение DEVL по умолчанию 
					if (text.Length == 0) {
						text = TextTools.ADD(text, IDEF);
					}
					//читаем дополнительные свойства поля 
					if (!DoNotEdit)
					{
						// When GetBit reports bit 1 of the mask, the field is read-only; bit 2
						// sets RCNC only for editable fields, and DoNotEdit makes every field
						// read-only.
						EDTB = !TextTools.GetBit(IMIC, 1);
						if (EDTB) RCNC = TextTools.GetBit(IMIC, 2);
					}
					else
					{
						EDTB = false;
					}
					//Устанавливаем размер поля
					int length_;
					// Only dop_el fields get the longString limit; every other type gets the
					// shortString limit.
					if (TYPE == "dop_el") {
						length_ = maxLength_dop_el;
					} else
					{
						length_ = maxLength;
					}

					//Добавляем в структуру AddInfo
					xml_array.Add(INND, CURR, PRNT, TYPE, INDS, IMIC, INTM,
						PATR, PATN, IDEF, EDTB, RCNC,
						length_, text, code_n, text_n, 0, 0);

				}
			}
			catch (Exception ex)
			{
				// Any other error ends the loop, and the descriptors collected so far are still
				// returned.
				TextTools.Alert("Ошибка при чтении схемы\n" + ex.Message);
			}
			xml_array.isRed = !DoNotEdit;
			// SetBounds runs after all descriptors are added, so the bounds it sets can take every
			// field into account.
			xml_array.SetBounds();;
			return xml_array;
		}

		/// <summary>
		/// Чтение признаков из *.xml документа
		/// </summary>
		/// <param name="document"> *.xml документ</param>
		/// <param name="xml_A"> структура AddInfo</param>
		/// <returns>Массив со структурой AddInfo</returns>

		public XML_Arr read_XML(XmlDocument document, XML_Arr xml_A) {
			// A null structure, such as a failed Read_XSD, passes through as null.
			if (xml_A == null) return null;
			XmlElement root = document.DocumentElement;
			XML_T[] mbXmlT = null;

			string isItem = "";
			string[] tempRes = null;

			int RECN = 0;
			int PRCN = 0;
			byte[] binary = new byte[0]  ;
			string mbVal = "";

			// Root attributes are copied into the structure, and any that are absent are skipped.
			XmlAttributeCollection ATTS = root.SelectNodes("//Root")[0].Attributes;
			try { xml_A.mbst = ATTS.GetNamedItem("mbst").Value; }
			catch { }
			try { xml_A.mbid = ATTS.GetNamedItem("mbid").Value; }
			catch { }
			try { xml_A.ObjectName = ATTS.GetNamedItem("ObjectName").Value; }
			catch { }
			try { xml_A.ObjectType = ATTS.GetNamedItem("ObjectType").Value; }
			catch { }

			//Читаем все признаки из всех печатных полей
			for (int i = 0; i < xml_A.xml_types.Length; i++) {
				// incd is placed in the XPath unquoted, so the attribute is compared as a number.
				XmlNodeList NODES = root.SelectNodes("//*[@incd=" + xml_A.xml_types[i].incd + "]");
				tempRes = new string[0];
				for (int j = 0; j < NODES.Count; j++) {
					tempRes = new string[0];
					ATTS = NODES.Item(j).Attributes;

					try
					{
						// A missing recn or prcn raises an alert, and reading goes on with the
						// number already held.
						RECN = Convert.ToInt16(ATTS.GetNamedItem("recn").Value);
					}
					catch 
					{
						TextTools.Alert("Отсутствует атрибут <recn> в  теге Value");
					}
					try
					{
						PRCN = Convert.ToInt16(ATTS.GetNamedItem("prcn").Value);
					}
					catch
					{
						TextTools.Alert("Отсутствует атрибут <prcn> в  теге Value");
					}

					// The record id joins incd, recn and prcn; for example, incd "12", recn 3 and
					// prcn 0 give "12_3_0".
					mbVal = xml_A.xml_types[i].incd + "_" + RECN + "_" + PRCN;

					XmlNodeList BIN = NODES.Item(j).SelectNodes("./Binary_Data");
					if (BIN.Count > 0)
					{
						// Only the first Binary_Data child is decoded from Base64, and a record
						// without one gets an empty array.
						binary = Convert.FromBase64String((BIN)[0].InnerText);
					}
					else
					{
						binary = new byte[0];
					}
					//Грузим текст редактирования /XML/
					XmlNodeList INFO = NODES.Item(j).SelectNodes("./Info");
					for (int k = 0; k < INFO.Count; k++) {
						isItem = isItem + INFO[k].InnerText + " / " + mbVal + "\n";
						tempRes = TextTools.ADD(tempRes, INFO[k].InnerText);
					}
					//записываем печатное поле в Структуру
					if (RECN == 0 && PRCN == 0)
					{
						xml_A.xml_types[i].id = mbVal;
						xml_A.xml_types[i].Values = tempRes;
						xml_A.xml_types[i].B88RECN = RECN;
						xml_A.xml_types[i].B88PRCN = PRCN;
						xml_A.xml_types[i].binary = binary;
					}
					else {
						XML_Arr.Add_(ref mbXmlT, new XML_T(xml_A.xml_types[i]) { id = mbVal, Values = tempRes, B88RECN = RECN, B88PRCN = PRCN, binary = binary });
					}
				}
			}
			// The extra copies are appended only after every field has been read, so the loop
			// above runs over the original descriptors only.
			xml_A.Add(mbXmlT);
			return xml_A;
		}

		public XML_Arr Read(XmlDocument Xml, XmlDocument Xsd, bool DoNotEdit)
		{
			// Schema first: read_XML needs the descriptors Read_XSD builds.
			return read_XML(Xml, Read_XSD(Xsd, DoNotEdit));
		}
		public XML_Arr Read(string xml, string xsd, bool DoNotEdit)
		{
			XmlDocument Xml = new XmlDocument();
			XmlDocument Xsd = new XmlDocument();
			// LoadXml throws on malformed input, and nothing here catches it.
			Xml.LoadXml(xml);
			Xsd.LoadXml(xsd);
			return read_XML(Xml, Read_XSD(Xsd, DoNotEdit));
		}

		public XmlDocument made_Output_XML(XmlDocument Output_doc, XmlDocument xsdDoc, XML_Arr xml_A)
		{
			System.Xml.XmlNamespaceManager XMLNSM=new System.Xml.XmlNamespaceManager(xsdDoc.NameTable);
			XMLNSM.AddNamespace("xs", @"http://www.w3.org/2001/XMLSchema");
			XMLNSM.AddNamespace("x", "XX");
			XmlElement xsdRoot = xsdDoc.DocumentElement;

			XmlNode node = Output_doc.SelectNodes("//Root")[0];
			// Root keeps its attributes; its old values are dropped, the new ones are written below
			((XmlElement)node).IsEmpty = true;
			Output_doc.RemoveAll();
			Output_doc.AppendChild(node);
			XmlElement root = (XmlElement)Output_doc.DocumentElement;

			string mbString = "";
			// Output follows the order of x:incd elements in the schema, not the order in the
			// structure.
			XmlNodeList mb_nodes = xsdRoot.SelectNodes("//*[@x:incd]", XMLNSM);
			for (int j = 0; j < mb_nodes.Count; j++) {
				mbString = mb_nodes.Item(j).Attributes.GetNamedItem("x:incd").Value;
				XML_T[] ttt = xml_A.GetBy_incd(mbString);
				for (int i = 0; i < ttt.Length; i++) {
					// Records whose values join to blank text are left out of the output entirely.
					if ((TextTools.implode(ttt[i].Values, ' ')).Trim() != "")
					{
						CreateMyNode(Output_doc, ref root, ttt[i]);
					}
				}
			}
			return Output_doc;
		}
		public XmlDocument made_output_XML_Old(XmlDocument document, XML_Arr xml_A)
		{
			XmlElement root = document.DocumentElement;
			XmlNodeList mbNodes;

			for (int i = 0; i < xml_A.xml_types.Length; i++) {
				if (xml_A.xml_types[i].Values.Length == 0) { continue; }
				mbNodes = root.SelectNodes("//Value[@incd=" + xml_A.xml_types[i].incd + "]");
				if (mbNodes.Count == 0) {
					CreateMyNode(document, ref root, xml_A.xml_types[i]);
				}
				mbNodes = root.SelectNodes("//Value[@incd=" + xml_A.xml_types[i].id + "]/Info");
				for (int j = 0; j < mbNodes.Count; j++) {
					if (xml_A.xml_types[i].Values.Length <= j) { break; }
					mbNodes.Item(j).InnerText = xml_A.xml_types[i].Values[j];
				}

			}
			return document;
		}


		/// <summary>
		///  Создание ноды 
		/// </summary>
		public void CreateMyNode(XmlDocument document, ref XmlElement root, XML_T XML_t)
		{
			//Создаем AddInfo
			XmlNode node = CreateNode(document, "AddInfo_" + XML_t.incd, "", "", "");

			//Создаем структуру Value
			string[] keys = { "incd", "recn", "prcn" };
			// This writes the same incd, recn and prcn that read_XML reads back, so a written
			// document can be read again.
			string[] vals = { XML_t.incd, XML_t.B88RECN.ToString(), XML_t.B88PRCN.ToString() };
			XmlNode valueNode = CreateNode(document, "Value", keys, vals, "");

			//Создаем узлы Info и заносим внего данные из структуры
			for (int i = 0; i < XML_t.Values.Length; i++) {
				// Each value gets its own Info child, in array order.
				XmlNode xN = CreateNode(document, "Info", "", "", XML_t.Values[i]);
				valueNode.AppendChild(xN);
			}

			// Only fields of type bin_ get a Binary_Data child, written as Base64 text.
			if (XML_t.type == "bin_") {
				XmlNode binaryNode = CreateNode(document, "Binary_Data", "", "", Convert.ToBase64String(XML_t.binary));
				valueNode.AppendChild(binaryNode);
			}

			node.AppendChild(valueNode);
			root.AppendChild(node);
		}


		/// <summary>
		/// Создание узла 
		/// </summary>
		/// <param name="document">документ</param>
		/// <param name="name">имя узла</param>
		/// <param name="AttKey">атрибуты</param>
		/// <param name="AttVal">значения атрибутов</param>
		/// <param name="innerText">внутренний текст узла</param>
		/// <returns></returns>
		public XmlNode CreateNode(XmlDocument document, String name, String[] AttKey, String[] AttVal, String innerText)
		{
			// Elements and attributes are created with an empty namespace URI, so they match the
			// unqualified names read_XML queries.
			XmlNode node = document.CreateNode(XmlNodeType.Element, name, "");
			node.InnerText = innerText;
			// Keys and values are paired by position, and the loop count comes from the values
			// array.
			for (int i = 0; i < AttVal.Length; i++) {
				XmlNode attribute = document.CreateNode(XmlNodeType.Attribute, AttKey[i], "");
				attribute.Value = AttVal[i];
				node.Attributes.SetNamedItem(attribute);
			}
			return node;
		}
		public XmlNode CreateNode(XmlDocument document, String name, string AttKey, string AttVal, string innerText)
		{
			string[] keys = new string[0];
			string[] vals = new string[0];
			// Attribute names and values are given as comma-separated lists, so neither may
			// contain a comma; an empty key string means the node gets no attributes.
			if (AttKey.Length > 0 & AttKey.Length > 0)
			{
				keys = AttKey.Split(',');
				vals = AttVal.Split(',');
			}
			return CreateNode(document, name, keys, vals, innerText);
		}

		//Сохранить Base64-строку в файл
		private void FileFromBase64String(String base64, String fileName)
		{
			// The decoded bytes replace any existing file of that name.
			byte[] bytes = Convert.FromBase64String(base64);
			File.WriteAllBytes(fileName, bytes);
		}
	}
}
