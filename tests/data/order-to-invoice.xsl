<?xml version="1.0"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:o="urn:order" exclude-result-prefixes="o">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:template match="/o:Order">
    <Invoice xmlns="urn:invoice"><Sender><xsl:value-of select="o:Sender" /></Sender></Invoice>
  </xsl:template>
</xsl:stylesheet>
