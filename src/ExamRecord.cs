/*
 * String fields of one exam record as read from the server's list response; Record parses the two
 * timestamps as integers to filter out short records.
 */
using UnityEngine;

public class ExamRecord
{
    public string startTimeStamp;   
    public string endTimeStamp;     //科目三数据返回可能为空
    public string phone;
    public string schoolIndex;
    public string carIndex;
    public string subjectNum;
    public string recordType;
    public string currentProject;
}
