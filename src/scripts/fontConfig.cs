/*
 * Maps font keys to resource paths in a table filled on first use. getFont casts the table entry,
 * so an unknown key returns null.
 */
using System.Collections;

public static class FontConfig
{
    public static Hashtable fontlist;

    static FontConfig()
    {
        fontlist = new Hashtable();
        //-----------------------------------------
        fontlist["TCM_1"]= "TCM fonts/TCM_DH";
        fontlist["store_font"] = "TCM fonts/TCM_2";
        fontlist["TCM_DB"] = "TCM fonts/TCM_DB";
    }

    public static void load_fonts()
    {
    }

    public static string getFont(string key)
    {
        return (string)fontlist[key];
    }
}
