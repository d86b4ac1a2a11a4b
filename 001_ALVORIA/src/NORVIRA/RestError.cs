/*
 * An error code paired with a nested message that holds a language and a text value.
 */
using System;
namespace NORVIRA {
public class RestError {
public String code { get; set; }
public RestMessage message { get; set; }
}
public class RestMessage {
public String lang { get; set; }
public String value { get; set; }
}
}
