/*
 * Reads a CSV file of name,value rows into the caller's dictionary, requiring the names to appear
 * in a fixed order. Returns 0 on success, 1 on any format mismatch and 2 on a file access failure.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace ZalroRo.Common.Data {
  public class csvDataRead{

    /// <summary>
    /// 成功した時はreturn0 ファイルが存在しない時はファイル存在エラーのreturn2
    /// 読み込んだ時のフォーマット文が不正であればreturn1を返す
    /// </summary>
    /// <param name="path">csvPath</param>
    /// <param name="Datalist">出力データリスト</param>
    /// <returns>返却用変数</returns>
    public int Opencsv(string path, ref Dictionary<string, string> Datalist){
      try{
        //ファイル読込み
        using (StreamReader sr = new StreamReader(path)){
         
        //CSVファイルを一行ごとに格納するリスト
        List<string> li = new List<string>();
        // Expected first-column names, matched to the file's lines by position.
        List<string> varname = new List<string>();
        varname.Add("Motor selection data");
        varname.Add("s");
        varname.Add("ttar");
        varname.Add("t_1");
        varname.Add("t_5");
        varname.Add("t_s");
        varname.Add("v0");
        varname.Add("sr");
        varname.Add("j_l");
        varname.Add("jm");
        varname.Add("drv_series");
        varname.Add("drv_type");
        varname.Add("mot_model");
        varname.Add("mot_type");
        varname.Add("enc_type");
        varname.Add("enc_pulse");

        while (!sr.EndOfStream){
          //ストリームの末尾まで繰り返す
          //リストに一行ずつ追加
          li.Add(sr.ReadLine());
        }

        for (int i=0;i< li.Count;i++){
          //文字列出力をカンマで分け、配列格納
          String[] line = li[i].Split(',');
          //文字列が２つか以外はエラーとして返す
          if (line.Length!=2){
            return 1;
          }
          // Row i must carry exactly varname[i], so extra, missing or reordered rows fail here.
          if (line[0]!= varname[i]){
            return 1;
          }
          Datalist.Add(line[0],line[1]);
          // "enc_pulse" is the last expected name, so any lines after it are never checked.
          if (line[0]== "enc_pulse"){
            return 0;
          }
        }
        // Reached when the file ends before "enc_pulse", including an empty file.
        return 1;
      }
    }
    //ファイルアクセスエラーをcatch
    catch(System.IO.IOException) {
      // A missing file raises FileNotFoundException, which derives from IOException, so it returns
      // 2.
      return 2;
    }
    catch(Exception) {
    // Also catches a key already present in Datalist. Rows added before a failure stay in
    // Datalist.
    return 1;
  }

}
}             
}
