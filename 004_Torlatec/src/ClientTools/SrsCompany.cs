/*
 * Holds company registry data in plain property classes and streams part of it through
 * CustomWriter and CustomReader. CompanyInfo is the entry point. Its saveFields writes a
 * presence-flag byte, then the vat string, then each present nested object through that object's
 * own saveFields. Its loadFields reads the same sequence back and builds only the objects whose
 * flag bits are set. Each nested saveFields and loadFields pair writes and reads strings in one
 * fixed order, so the two must stay in step. Classes without these methods, and properties they
 * don't name, live only in memory.
 */
using System;
using System.Collections.Generic;
using Torlatec.DataModel;
using Torlatec.Common;

namespace Torlatec.ClientTools
{
/// <summary>
/// Ten strings plus the country byte are streamed. altcityname, coname, freetext, municode,
/// muniname, mailbox and countrycode stay in memory only.
/// </summary>
public class AddressCompany {
    /// <summary>
    /// Writes the ten strings in the same order loadFields reads them, then the country as a single
    /// byte.
    /// </summary>
    public void saveFields(CustomWriter w) {
        Torlatec.DataModel.Streaming.writeString(street,w);
        Torlatec.DataModel.Streaming.writeString(streetcode,w);
        Torlatec.DataModel.Streaming.writeString(numberfrom,w);
        Torlatec.DataModel.Streaming.writeString(numberto,w);
        Torlatec.DataModel.Streaming.writeString(letterfrom,w);
        Torlatec.DataModel.Streaming.writeString(letterto,w);
        Torlatec.DataModel.Streaming.writeString(floor,w);
        Torlatec.DataModel.Streaming.writeString(door,w);
        Torlatec.DataModel.Streaming.writeString(zipcode,w);
        Torlatec.DataModel.Streaming.writeString(cityname,w);
        // When Country is still the default and countrycode text exists, the text is parsed into
        // _Country by name, ignoring case, before writing, so saving can change Country. If
        // parsing fails, TryParse yields the default value, and that is written.
        if (_Country == default(Torlatec.Common.CountryCode) && countrycode != null)
            Enum.TryParse(countrycode, true, out _Country);
        // The cast keeps only the low 8 bits of the enum value, so Country round-trips only for
        // values 0 to 255.
        w.write((byte)_Country);
    }

    /// <summary>
    /// Reads in exactly the order saveFields writes. Only Country is restored; countrycode stays as
    /// it was.
    /// </summary>
    public void loadFields(CustomReader r) {
        street = r.readString();
        streetcode = r.readString();
        numberfrom = r.readString();
        numberto = r.readString();
        letterfrom = r.readString();
        letterto = r.readString();
        floor = r.readString();
        door = r.readString();
        zipcode = r.readString();
        cityname = r.readString();
        _Country = (Torlatec.Common.CountryCode)r.readByte();
    }
    public string street { get; set; }
    public string streetcode { get; set; }
    public string numberfrom { get; set; }
    public string numberto { get; set; }
    public string letterfrom { get; set; }
    public string letterto { get; set; }
    public string floor { get; set; }
    public string door { get; set; }
    public string zipcode { get; set; }
    public string cityname { get; set; }
    public string altcityname { get; set; }

    CountryCode _Country;
    public CountryCode Country { get { return _Country; } set { _Country = value; } }

    public string coname { get; set; }
    public string freetext { get; set; }
    public string municode { get; set; }
    public string muniname { get; set; }
    public string mailbox { get; set; }
    public string countrycode { get; set; }

    /// <summary>
    /// Joins with a space even when a part is missing, e.g. zipcode null and cityname "Town" gives
    /// " Town".
    /// </summary>
    public string ZipCity {
        get { return zipcode + " " + cityname; }
    }

    public string CompleteStreet {
        get {
            // Number, letter, floor and door are added only when numberfrom is non-empty. For
            // example, street "Main", numberfrom "12", letterfrom "B", floor "3", door "A" gives
            // "Main 12B, 3A". A null letterfrom or door adds nothing, and a floor without
            // numberfrom gives just "Main".
            if (!string.IsNullOrEmpty(numberfrom))
            {
                string tmpstreet = street + " " + numberfrom + letterfrom;
                if (!string.IsNullOrEmpty(floor))
                    tmpstreet += ", " + floor + door;
                return tmpstreet;
            }
            return street;
        }
    }
}
/// <summary>
/// Streams code, description and longdescription, in that order.
/// </summary>
public class Companyform {
    public void saveFields(CustomWriter w) {
        Torlatec.DataModel.Streaming.writeString(code,w);
        Torlatec.DataModel.Streaming.writeString(description,w);
        Torlatec.DataModel.Streaming.writeString(longdescription,w);
    }

    public void loadFields(CustomReader r) {
        code = r.readString();
        description = r.readString();
        longdescription = r.readString();
    }

    public string code { get; set; }
    public string description { get; set; }
    public string longdescription { get; set; }
}
public class Companystatus {
    public string text { get; set; }
    public string start { get; set; }
}
public class ContactCVR {
    /// <summary>
    /// Four strings in a fixed order that loadFields must match.
    /// </summary>
    public void saveFields(CustomWriter w) {
        Torlatec.DataModel.Streaming.writeString(email,w);
        Torlatec.DataModel.Streaming.writeString(www,w);
        Torlatec.DataModel.Streaming.writeString(phone,w);
        Torlatec.DataModel.Streaming.writeString(fax,w);
    }

    public void loadFields(CustomReader r) {
        email = r.readString();
        www = r.readString();
        phone = r.readString();
        fax = r.readString();
    }

    public string email { get; set; }
    public string www { get; set; }
    public string phone { get; set; }
    public string fax { get; set; }
}
public class Status {
    public string code { get; set; }
    public string creditcode { get; set; }
    public string start { get; set; }
    public string end { get; set; }
}
public class Industrycode {
    public string code { get; set; }
    public string text { get; set; }
}
public class Life {
    /// <summary>
    /// Writes start, end, name and adprotected, the order loadFields reads them back.
    /// </summary>
    public void saveFields(CustomWriter w) {
        Torlatec.DataModel.Streaming.writeString(start,w);
        Torlatec.DataModel.Streaming.writeString(end,w);
        Torlatec.DataModel.Streaming.writeString(name,w);
        Torlatec.DataModel.Streaming.writeString(adprotected,w);
    }

    public void loadFields(CustomReader r) {
        start = r.readString();
        end = r.readString();
        name = r.readString();
        adprotected = r.readString();
    }

    public string start { get; set; }
    public string end { get; set; }
    public string name { get; set; }
    public string adprotected { get; set; }
}
public class Period {
    public string start { get; set; }
    public string end { get; set; }
}
public class First {
    public string start { get; set; }
    public string end { get; set; }
}
public class Accounting {
    public Period period { get; set; }
    public First first { get; set; }
    public string revision { get; set; }
    public List<object> documents { get; set; }
    public List<object> tax { get; set; }
}
public class Capital {
    public string capital { get; set; }
    public string currency { get; set; }
    public string partial { get; set; }
    public string ipo { get; set; }
}
public class Shareholder {
    public string below_5_percent { get; set; }
    public string @public { get; set; }
}
public class Modes {
    public string legislation_money_laundering { get; set; }
    public string social_economic { get; set; }
    public string government { get; set; }
}
public class Info {
    public string articles_of_association { get; set; }
    public string purpose { get; set; }
    public string bind { get; set; }
    public Modes modes { get; set; }
}
public class Year {
    public string intervalAmountEmployees { get; set; }
    public string amountEmployeesLow { get; set; }
    public string amountEmployeesHigh { get; set; }
    public string year { get; set; }
}
public class Employment {
    public Year year { get; set; }
}
public class Life2 {
    public string name { get; set; }
    public string profession { get; set; }
    public string start { get; set; }
    public string end { get; set; }
    public string adprotected { get; set; }
}
public class Life3 {
    public string start { get; set; }
    public object end { get; set; }
    public string title { get; set; }
    public string owner_percent { get; set; }
    public string owner_voting_percent { get; set; }
}
public class Companyform2 {
    public string code { get; set; }
    public string description { get; set; }
    public string longdescription { get; set; }
}
public class Companystatus2 {
    public string text { get; set; }
    public string start { get; set; }
}
/// <summary>
/// Held in memory only; CompanyInfo streams no participants.
/// </summary>
public class Participant {
    public string participantnumber { get; set; }
    public AddressCompany address { get; set; }
    public Life2 life { get; set; }
    public string participant { get; set; }
    public List<Role> roles { get; set; }
    public string vat { get; set; }
    public Companyform2 companyform { get; set; }
    public Companystatus2 companystatus { get; set; }
    public string company { get; set; }
}
public class Role {
    public string type { get; set; }
    public Life3 life { get; set; }
}
/// <summary>
/// Streamable entity with class id 449 and stream format version 1.
/// </summary>
public class CompanyInfo : TorlatecStreamableEntity
{
    /// <summary>
    /// Returns 1 for every client API version, matching the single version loadFields accepts.
    /// </summary>
    public int Version(int ClientAPIVersion) { return 1; }
    public int ClassId() { return 449; }

    public void loadFields(CustomReader r, int SavedWithVersion) {
        // Data saved with any other version goes to VersionException.Exit instead of being parsed.
        if (SavedWithVersion != 1) VersionException.Exit(this, SavedWithVersion);
        // Flag byte from saveFields telling which nested objects follow: 1 address, 2 companyform,
        // 4 life, 8 contact, 16 Address2.
        Byte _fieldsBaseList0 = r.readByte();
        // vat is always present, read right after the flag byte and before any nested object.
        vat = r.readString();
        // Objects whose bit is clear are not assigned, so those properties keep whatever value
        // they already had.
        if ((_fieldsBaseList0 & 1) != 0) { address = new AddressCompany(); address.loadFields(r); }
        if ((_fieldsBaseList0 & 2) != 0) { companyform = new Companyform(); companyform.loadFields(r); }
        if ((_fieldsBaseList0 & 4) != 0) { life = new Life(); life.loadFields(r); }
        if ((_fieldsBaseList0 & 8) != 0) { contact = new ContactCVR(); contact.loadFields(r); }
        if ((_fieldsBaseList0 & 16) != 0) { Address2 = new AddressCompany(); Address2.loadFields(r); }
    }

    public void saveFields(CustomWriter w, int SaveVersion) {
        // Example: with address and contact set and the rest null, the byte is 1 | 8 = 9, and only
        // those two objects follow vat.
        Byte _fieldsBaseList0 = 0;
        if (address != null) _fieldsBaseList0 |= 1;
        if (companyform != null) _fieldsBaseList0 |= 2;
        if (life != null) _fieldsBaseList0 |= 4;
        if (contact != null) _fieldsBaseList0 |= 8;
        if (Address2 != null) _fieldsBaseList0 |= 16;
        w.write(_fieldsBaseList0);
        Torlatec.DataModel.Streaming.writeString(vat,w);
        // Nested objects are written in rising bit order, the same order loadFields reads them. A
        // new optional field needs the next free bit, 32, and matching lines in both methods.
        if ((_fieldsBaseList0 & 1) != 0) address.saveFields(w);
        if ((_fieldsBaseList0 & 2) != 0) companyform.saveFields(w);
        if ((_fieldsBaseList0 & 4) != 0) life.saveFields(w);
        if ((_fieldsBaseList0 & 8) != 0) contact.saveFields(w);
        if ((_fieldsBaseList0 & 16) != 0) Address2.saveFields(w);
    }
    /// <summary>
    /// Properties from companystatus onward, other than address, companyform, contact, life and
    /// Address2, are not streamed. They are empty after a save and load round trip.
    /// </summary>
    public string vat { get; set; }
    public AddressCompany address { get; set; }
    public Companyform companyform { get; set; }
    public Companystatus companystatus { get; set; }
    public ContactCVR contact { get; set; }
    public Status status { get; set; }
    public Industrycode industrycode { get; set; }
    public Life life { get; set; }
    public Accounting accounting { get; set; }
    public Capital capital { get; set; }
    public Shareholder shareholder { get; set; }
    public Info info { get; set; }
    public List<object> secondarynames { get; set; }
    public List<object> industrycodes { get; set; }
    public List<string> subsidiaries { get; set; }
    public List<Employment> employment { get; set; }
    public AddressCompany Address2 { get; set; }
    public List<Participant> participants { get; set; }
}

}
